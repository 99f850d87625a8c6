// Stand-in for Unity's player loop (Unity can't run here): the host API the player and the tests drive, and the life cycle of behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        static Action _build;
        static bool _sceneRequested;
        internal static bool InFrame, PastEndOfFrame;

        public static bool QuitRequested { get; private set; }
        public static event Action<string> UrlOpened;
        public static event Action Quitting;

        internal static void NotifyOpenURL(string url) => UrlOpened?.Invoke(url);
        internal static void NotifyQuit() { QuitRequested = true; Quitting?.Invoke(); }

        // Runs every [RuntimeInitializeOnLoadMethod] static method of the loaded assemblies (after the first LoadScene, as Unity does).
        public static void Boot()
        {
            const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            // Only the attribute's presence is checked, so its RuntimeInitializeLoadType is
            // ignored and every marked method runs in this one pass, whereas Unity runs each
            // method at the stage its load type names, some of them before the first scene loads.
            foreach (var m in TypeIndex.GameTypes().SelectMany(t => t.GetMethods(all)))
                if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
                    Lifecycle.Invoke(m, null, null);
        }

        public static void SetSceneBuilder(Action build) => _build = build;

        public static void LoadScene() => DoLoadScene();

        internal static void RequestLoadScene() => _sceneRequested = true;

        static void DoLoadScene()
        {
            _sceneRequested = false;
            foreach (var go in Object.Live.OfType<GameObject>().Where(g => g.transform.parent == null && !g._dontDestroy && !g._asset).ToArray())
                Lifecycle.DestroyNow(go);
            Lifecycle.Suspended++;
            try { _build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { Lifecycle.Suspended--; }
            foreach (var go in Object.Live.OfType<GameObject>().Where(g => g.transform.parent == null).ToArray())
                Lifecycle.Refresh(go);
        }

        // One frame: Start, Update, coroutines, LateUpdate, WaitForEndOfFrame, then the pending Destroys.
        public static void Step(float deltaTime)
        {
            if (_sceneRequested) DoLoadScene();
            Time.frameCount++;
            // The host's step is scaled by timeScale with no upper bound, whereas Unity also caps
            // Time.deltaTime at Time.maximumDeltaTime.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            InFrame = true;
            PastEndOfFrame = false;
            try
            {
                var behaviours = Lifecycle.Behaviours.ToArray();
                foreach (var b in behaviours)
                    if (!b._started && b._enableCalled && !b._destroyed)
                    {
                        b._started = true;
                        if (Lifecycle.Call(b, "Start") is IEnumerator e && b is MonoBehaviour mb && mb.isActiveAndEnabled) mb.StartCoroutine(e);
                    }
                // No FixedUpdate is sent in this stub, while Unity calls it on its fixed timestep
                // before Update.
                foreach (var b in behaviours) if (b._started && b._enableCalled && !b._destroyed) Lifecycle.Call(b, "Update");
                Coroutine.RunPhase(false);
                foreach (var b in behaviours) if (b._started && b._enableCalled && !b._destroyed) Lifecycle.Call(b, "LateUpdate");
                PastEndOfFrame = true;
                Coroutine.RunPhase(true);
                while (Lifecycle.PendingDestroy.Count > 0)
                {
                    var list = Lifecycle.PendingDestroy.ToArray();
                    Lifecycle.PendingDestroy.Clear();
                    foreach (var o in list) Lifecycle.DestroyNow(o);
                }
            }
            finally
            {
                InFrame = false;
                Input.EndFrame();
            }
        }

        public static void SendApplicationPause(bool pause) => Broadcast("OnApplicationPause", pause);

        public static void SendApplicationFocus(bool focus)
        {
            Application.isFocused = focus;
            Broadcast("OnApplicationFocus", focus);
        }

        public static void SendApplicationQuit()
        {
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        static void Broadcast(string method, bool? arg)
        {
            foreach (var b in Lifecycle.Behaviours.ToArray())
                if (b is MonoBehaviour && b._enableCalled && !b._destroyed)
                    Lifecycle.Call(b, method, arg.HasValue ? new object[] { arg.Value } : null);
        }

        public static void PressKey(KeyCode key) => Input.Press(key);
        public static void SetMouse(Vector2 position, bool buttonDown) => Input.SetMouse(position, buttonDown);

        // Destroys every object (assets too) and forgets time, input, caches and settings.
        public static void Reset()
        {
            for (int pass = 0; pass < 3 && Object.Live.Any(o => !o._destroyed); pass++)
            {
                foreach (var go in Object.Live.OfType<GameObject>().Where(g => g.transform.parent == null).ToArray()) Lifecycle.DestroyNow(go);
                foreach (var o in Object.Live.ToArray()) Lifecycle.DestroyNow(o);
            }
            foreach (var o in Object.Live) o._destroyed = true;
            Object.Live.Clear();
            Lifecycle.Behaviours.Clear();
            Lifecycle.PendingDestroy.Clear();
            Lifecycle.Suspended = 0;
            Coroutine.Running.Clear();
            Resources.ClearCache();
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Input.Clear();
            PlayerPrefs.ResetCache();
            Application.ResetSettings();
            Social.Reset();
            Random.Reseed();
            QuitRequested = false;
            _sceneRequested = false;
            InFrame = PastEndOfFrame = false;
        }
    }

    internal static class Lifecycle
    {
        internal static int Suspended;       // > 0 while a scene or a copy is being built: Awake/OnEnable are held back
        internal static readonly List<Behaviour> Behaviours = new List<Behaviour>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> Methods = new Dictionary<(Type, string, int), MethodInfo>();

        // The most derived declaration of a message method (any visibility), or null.
        static MethodInfo Find(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (Methods.TryGetValue(key, out var m)) return m;
            var sig = argc == 0 ? Type.EmptyTypes : new[] { typeof(bool) };
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, flags, null, sig, null);
            return Methods[key] = m;
        }

        internal static object Call(Object target, string name, object[] args = null)
        {
            var m = Find(target.GetType(), name, args?.Length ?? 0);
            return m == null ? null : Invoke(m, target, args);
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void Refresh(GameObject go)
        {
            if (go == null || go._destroyed) return;
            foreach (var c in go._components.ToArray()) Refresh(c);
            foreach (var child in go.transform._children.ToArray()) Refresh(child._gameObject);
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable up to date with its object's state.
        internal static void Refresh(Component c)
        {
            if (!(c is Behaviour b) || b._destroyed || b._dying) return;
            bool active = b._gameObject.activeInHierarchy;
            if (active && !b._awoken && Suspended == 0)
            {
                b._awoken = true;
                Call(b, "Awake");
                if (b._destroyed || b._dying) return;
                active = b._gameObject.activeInHierarchy;
            }
            bool want = active && b._enabled && b._awoken;
            if (want && !b._enableCalled && Suspended == 0) { b._enableCalled = true; Call(b, "OnEnable"); }
            else if (!want && b._enableCalled) { b._enableCalled = false; Call(b, "OnDisable"); }
            if (!active && b is MonoBehaviour mb) Coroutine.StopAll(mb);
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o._destroyed || o._dying) return;
            if (o is Transform t) { DestroyNow(t._gameObject); return; }
            var gos = new List<GameObject>();
            if (o is GameObject go) Collect(go, gos);
            var comps = o is Component comp ? new List<Component> { comp } : gos.SelectMany(g => g._components).ToList();
            foreach (var g in gos) g._dying = true;
            foreach (var c in comps) c._dying = true;
            o._dying = true;
            foreach (var b in comps.OfType<Behaviour>())
            {
                if (b._enableCalled) { b._enableCalled = false; Call(b, "OnDisable"); }
                if (b is MonoBehaviour mb) Coroutine.StopAll(mb);
            }
            foreach (var b in comps.OfType<Behaviour>()) if (b._awoken) Call(b, "OnDestroy");
            if (o is ScriptableObject) Call(o, "OnDestroy");
            foreach (var c in comps)
            {
                c._destroyed = true;
                Object.Live.Remove(c);
                if (c is Behaviour b) Behaviours.Remove(b);
                if (o is Component) c._gameObject._components.Remove(c);
            }
            foreach (var g in gos) { g._destroyed = true; Object.Live.Remove(g); }
            if (o is GameObject root) root.transform._parent?._children.Remove(root.transform);
            o._destroyed = true;
            Object.Live.Remove(o);
        }

        static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var child in go.transform._children) Collect(child._gameObject, list);
        }
    }

    // Types of the game's assemblies (those that reference the stand-ins), for [RuntimeInitializeOnLoadMethod] and names in Resources.
    internal static class TypeIndex
    {
        static readonly Dictionary<string, Type> ByName = new Dictionary<string, Type>();

        internal static IEnumerable<Type> GameTypes()
        {
            try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
            var stubs = typeof(Object).Assembly;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a != stubs && !a.GetReferencedAssemblies().Any(n => n.Name == stubs.GetName().Name)) continue;
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types) yield return t;
            }
        }

        internal static Type Find(string fullName)
        {
            if (ByName.TryGetValue(fullName, out var type)) return type;
            type = GameTypes().FirstOrDefault(t => t.FullName == fullName);
            if (type != null) ByName[fullName] = type;
            return type;
        }
    }
}
