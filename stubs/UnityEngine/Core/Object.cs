// Stand-in for Unity's engine core (Unity can't run here): UnityEngine.Object with Unity's null semantics, Instantiate and Destroy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        // Every live object (scene objects and assets), in creation order.
        internal static readonly List<Object> Live = new List<Object>();
        internal bool _destroyed, _dying;
        internal string _name = "";

        public Object() { Live.Add(this); }

        public string name
        {
            get { return this is Component c && c._gameObject != null ? c._gameObject._name : _name; }
            set { if (this is Component c && c._gameObject != null) c._gameObject._name = value ?? ""; else _name = value ?? ""; }
        }

        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && _destroyed;
        public override int GetHashCode() => base.GetHashCode();

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : false;
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        /// <summary>
        /// The rotation argument is ignored here; Unity applies it to the clone.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Clone(original, parent, t => t.position = position);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null);

        static T Clone<T>(T original, Transform parent, Action<Transform> place) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            // Only GameObjects and Components can be cloned in this stub; Unity also instantiates
            // other Objects, such as ScriptableObjects.
            if (srcGo == null) throw new NotSupportedException("Instantiate of " + original.GetType().Name + " is not supported by the stand-in");
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root;
            Lifecycle.Suspended++;
            try
            {
                root = CloneTree(srcGo, map, pairs);
                root._name = srcGo._name + "(Clone)";
                foreach (var p in pairs) Serialization.CopyFields(p.Key, p.Value, map, 0);
                if (parent != null) root.transform.SetParent(parent, false);
                place?.Invoke(root.transform);
            }
            finally { Lifecycle.Suspended--; }
            Lifecycle.Refresh(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src._name) { _tag = src._tag, _activeSelf = src._activeSelf };
            map[src] = go;
            map[src.transform] = go.transform;
            ((RectTransform)go.transform).CopyFrom((RectTransform)src.transform);
            foreach (var c in src._components)
            {
                if (c is Transform) continue;
                var copy = go.AddComponentCore(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var child in src.transform._children)
                CloneTree(child.gameObject, map, pairs).transform.SetParent(go.transform, false);
            return go;
        }

        // Destroyed at the end of the frame (EngineHost.Step).
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (!Lifecycle.PendingDestroy.Contains(obj)) Lifecycle.PendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj) => Lifecycle.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go._dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in Live)
            {
                if (o._destroyed || !type.IsInstanceOfType(o)) continue;
                var go = o as GameObject ?? (o as Component)?._gameObject;
                if (go != null && go.activeInHierarchy) return o;
            }
            return null;
        }
    }
}
