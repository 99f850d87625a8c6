using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>Small helpers that build scene objects in code, as Unity's editor would have saved them.</summary>
    public static class SceneKit
    {
        /// <summary>
        /// DeclaredOnly is used because AllFields walks the base types itself; without it,
        /// inherited fields would be listed twice.
        /// </summary>
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static GameObject Node(GameObject parent, string name, float x = 0, float y = 0, float w = 100, float h = 100, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            // The size is set only when the object already has a RectTransform.
            var rect = go.transform as RectTransform ?? go.GetComponent<RectTransform>();
            if (rect != null) rect.sizeDelta = new Vector2(w, h);
            // Local position, so X and Y are relative to the parent.
            go.transform.localPosition = new Vector3(x, y, 0);
            // Deactivated last, after parenting and placement.
            if (!active) go.SetActive(false);
            return go;
        }

        public static T Add<T>(GameObject parent, string name, float x = 0, float y = 0, float w = 100, float h = 100, bool active = true) where T : Component
        {
            return Node(parent, name, x, y, w, h, active).AddComponent<T>();
        }

        public static T Comp<T>(GameObject go) where T : Component
        {
            var component = go.GetComponent<T>();
            // Unity's != treats a destroyed component as missing, so a new one is added.
            return component != null ? component : go.AddComponent<T>();
        }

        public static Text MakeText(GameObject parent, string name, string text = "", float x = 0, float y = 0)
        {
            var t = Add<Text>(parent, name, x, y, 400, 60);
            t.text = text;
            // Labels don't catch raycasts, so clicks reach the button under them.
            t.raycastTarget = false;
            return t;
        }

        public static SkeletonGraphic MakeAnim(GameObject parent, string name = "Animation", bool active = true)
        {
            var g = Add<SkeletonGraphic>(parent, name, 0, 0, 100, 100, active);
            g.raycastTarget = false;
            return g;
        }

        public static Image MakeImage(GameObject parent, string name, float x = 0, float y = 0, float w = 100, float h = 100, bool raycast = false)
        {
            var i = Add<Image>(parent, name, x, y, w, h);
            i.raycastTarget = raycast;
            return i;
        }

        /// <summary>A real Button (with its Image and the click sound) named after the method it calls.</summary>
        public static Button MakeButton(GameObject parent, string name, Action onClick, string label = null, float x = 0, float y = 0, float w = 200, float h = 100)
        {
            var go = Node(parent, name, x, y, w, h);
            go.AddComponent<Image>().raycastTarget = true;
            var button = go.AddComponent<Button>();
            if (onClick != null) button.onClick.AddListener(() => onClick());
            var sound = go.AddComponent<ButtonSound>();
            // _soundId is private, so it is set by name.
            Set(sound, "_soundId", SoundId.ButtonClick);
            if (label != null) Localized(MakeText(go, "Label"), label);
            return button;
        }

        /// <summary>A label localized by its key (TextLocalization), starting with the key as its text.</summary>
        public static Text Localized(Text text, string key)
        {
            Set(text.gameObject.AddComponent<TextLocalization>(), "_key", key);
            return text;
        }

        public static IEnumerable<FieldInfo> AllFields(Type type)
        {
            // Stops at MonoBehaviour, so Unity's own fields are never visited. For plain classes
            // it stops at object.
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    yield return f;
        }

        static FieldInfo FindField(Type type, string name)
        {
            var f = AllFields(type).FirstOrDefault(x => x.Name == name);
            // An unknown field name throws instead of being skipped, so a misspelt name fails
            // while the scene is built.
            if (f == null) throw new MissingFieldException(type.Name, name);
            return f;
        }

        /// <summary>Sets a serialized field by name (private ones and those of base classes included).</summary>
        public static T Set<T>(T target, string field, object value)
        {
            var f = FindField(target.GetType(), field);
            // An array of another element type, such as object[], is copied into a new array of
            // the field's element type. Array.Copy throws if an element can't be cast.
            if (value != null && f.FieldType.IsArray && value is Array arr && !f.FieldType.IsInstanceOfType(value))
            {
                var typed = Array.CreateInstance(f.FieldType.GetElementType(), arr.Length);
                Array.Copy(arr, typed, arr.Length);
                value = typed;
            }
            f.SetValue(target, value);
            return target;
        }

        public static object Get(object target, string field)
        {
            return FindField(target.GetType(), field).GetValue(target);
        }

        /// <summary>
        /// Fills each empty serialized field of a Component or GameObject type with the descendant named after the field
        /// ("_textCount" -> "TextCount"), or else with the one descendant that has a component of that type.
        /// </summary>
        public static T Wire<T>(T target) where T : Component
        {
            WireObject(target, target.gameObject);
            return target;
        }

        public static void WireObject(object target, GameObject root)
        {
            foreach (var f in AllFields(target.GetType()))
            {
                bool isRef = typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(GameObject);
                // Only Component and GameObject fields are filled; readonly and static ones are
                // skipped.
                if (!isRef || f.IsInitOnly || f.IsStatic) continue;
                // A field that is already set is kept. A destroyed object counts as empty.
                if (f.GetValue(target) is Object current && current != null) continue;
                // Leading underscores are dropped and the name matches without regard to case:
                // "_textCount" finds "TextCount".
                var found = FindFor(root, f.Name.TrimStart('_'), f.FieldType);
                if (found != null) f.SetValue(target, found);
            }
        }

        static object FindFor(GameObject root, string name, Type type)
        {
            // Inactive children are included; the root itself is excluded.
            var all = root.GetComponentsInChildren<Transform>(true).Where(t => t.gameObject != root).ToList();
            var named = all.FirstOrDefault(t => string.Equals(t.name, name, StringComparison.OrdinalIgnoreCase));
            if (named != null)
            {
                if (type == typeof(GameObject)) return named.gameObject;
                var c = named.GetComponent(type);
                if (c != null) return c;
            }
            // Every child has a Transform, so for these types only the name lookup counts.
            if (type == typeof(GameObject) || type == typeof(Transform) || type == typeof(RectTransform)) return null;
            var candidates = all.Select(t => t.GetComponent(type)).Where(c => c != null).ToList();
            // Used only when exactly one descendant has the type. With none or several, the field
            // stays empty.
            return candidates.Count == 1 ? candidates[0] : null;
        }
    }
}
