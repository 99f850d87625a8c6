// Stand-in for Unity's Resources, ScriptableObject and TextAsset (Unity can't run here): assets read from Resources/ beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            Lifecycle.Call(so, "Awake");
            Lifecycle.Call(so, "OnEnable");
            return so;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    // path.txt: TextAsset; path.json: ScriptableObject ("script" names the class); path.prefab.json: prefab (an inactive template);
    // any other asset type (Sprite, Font, AudioClip...): a blank placeholder named path. The same path gives the same object.
    public static class Resources
    {
        static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            bool prefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            string kind = type == typeof(TextAsset) ? "txt" : typeof(ScriptableObject).IsAssignableFrom(type) ? "json" : prefab ? "prefab" : "blank " + type.FullName;
            var key = kind + "|" + path;
            if (!Cache.TryGetValue(key, out var obj) || obj == null)
            {
                try { obj = LoadNew(kind, key, path, type); }
                catch (Exception e) { Debug.LogError("[resources] cannot load " + path + ": " + e.Message); obj = null; }
                if (obj == null) { Cache.Remove(key); return null; }
                Cache[key] = obj;
            }
            if (prefab && type != typeof(GameObject)) return ((GameObject)obj).GetComponent(type);
            return type.IsInstanceOfType(obj) ? obj : null;
        }

        static Object LoadNew(string kind, string key, string path, Type type)
        {
            var file = Path.Combine(Root, path);
            var name = Path.GetFileName(path);
            switch (kind)
            {
                case "txt":
                    return File.Exists(file + ".txt") ? new TextAsset(File.ReadAllText(file + ".txt")) { name = name } : null;
                case "json":
                    if (!File.Exists(file + ".json"))
                    {
                        // Assets of the plugin stand-ins have no data: a blank one. A game asset must exist.
                        if (type.Assembly == typeof(Object).Assembly && !type.IsAbstract) return Blank(type, path);
                        // Unity's Resources.Load returns null for a missing asset without logging,
                        // while this stub logs an error before returning null.
                        Debug.LogError("[resources] not found: " + path + ".json");
                        return null;
                    }
                    var json = JObject.Parse(File.ReadAllText(file + ".json"));
                    var script = (string)json["script"];
                    var concrete = script != null ? TypeIndex.Find(script) : type;
                    if (concrete == null || concrete.IsAbstract || !type.IsAssignableFrom(concrete))
                    {
                        Debug.LogError("[resources] " + path + ".json: no concrete " + type.Name + " named by \"script\": " + script);
                        return null;
                    }
                    var so = (ScriptableObject)Activator.CreateInstance(concrete, true);
                    so.name = name;
                    Cache[key] = so;    // references back to this asset find it
                    Serialization.ReadFields(so, json, null, path + ".json");
                    Lifecycle.Call(so, "Awake");
                    Lifecycle.Call(so, "OnEnable");
                    return so;
                case "prefab":
                    return File.Exists(file + ".prefab.json") ? LoadPrefab(JObject.Parse(File.ReadAllText(file + ".prefab.json")), path + ".prefab.json") : null;
                default:
                    // A placeholder is made here whether or not any file exists at the path, and
                    // it is named with the whole path, while Unity returns null when no asset is
                    // found and names an asset after its file.
                    return Blank(type, path);
            }
        }

        static Object Blank(Type type, string path)
        {
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = path;
            return o;
        }

        static GameObject LoadPrefab(JObject json, string where)
        {
            var todo = new List<KeyValuePair<Component, JObject>>();
            Lifecycle.Suspended++;
            try
            {
                var root = BuildNode(json, null, todo, where);
                foreach (var p in todo) Serialization.ReadFields(p.Key, p.Value, root, where);
                return root;
            }
            finally { Lifecycle.Suspended--; }
        }

        static GameObject BuildNode(JObject n, Transform parent, List<KeyValuePair<Component, JObject>> todo, string where)
        {
            var go = new GameObject((string)n["name"] ?? "GameObject") { _asset = parent == null };
            if (n["tag"] != null) go._tag = (string)n["tag"];
            if (n["active"] != null) go._activeSelf = (bool)n["active"];
            var rt = (RectTransform)go.transform;
            if (n["sizeDelta"] != null) rt.sizeDelta = n["sizeDelta"].ToObject<Vector2>();
            if (n["localScale"] != null) rt.localScale = n["localScale"].ToObject<Vector3>();
            if (n["localPosition"] != null) rt.localPosition = n["localPosition"].ToObject<Vector3>();
            if (parent != null) rt.SetParent(parent, false);
            foreach (JObject c in n["components"] ?? new JArray())
            {
                var type = TypeIndex.Find((string)c["type"]);
                if (type == null || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("[resources] " + where + ": unknown component type " + c["type"]); continue; }
                var comp = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponentCore(type);
                if (c["enabled"] != null && comp is Behaviour b) b._enabled = (bool)c["enabled"];
                if (c["fields"] is JObject f) todo.Add(new KeyValuePair<Component, JObject>(comp, f));
            }
            foreach (var c in go._components.ToArray()) go.AddRequired(c.GetType());
            foreach (JObject child in n["children"] ?? new JArray()) BuildNode(child, go.transform, todo, where);
            return go;
        }

        // A field's string: inside a prefab, "." or "Child/Grandchild" for GameObjects and components; otherwise a Resources path.
        internal static Object Resolve(string path, Type type, GameObject root)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (root == null || !(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))) return Load(path, type);
            var go = root;
            foreach (var part in path.Split('/').Where(s => s != "." && s != ""))
            {
                go = go.transform._children.Select(t => t._gameObject).FirstOrDefault(g => g._name == part);
                if (go == null) { Debug.LogWarning("[resources] no object " + path + " in prefab " + root._name); return null; }
            }
            return type == typeof(GameObject) ? go : go.GetComponent(type);
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live.Where(o => !o._destroyed).OfType<T>().ToArray();

        internal static void ClearCache() => Cache.Clear();
    }
}
