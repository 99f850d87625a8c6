// Stand-in for Unity's serialization (Unity can't run here): the serialized fields that Instantiate copies and Resources reads from JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> EngineTypes = new HashSet<Type>
            { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(RectTransform), typeof(ValueType) };

        // Public and [SerializeField] instance fields, base classes included (most derived first).
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (Fields.TryGetValue(type, out var result)) return result;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !EngineTypes.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        list.Add(f);
            return Fields[type] = list.ToArray();
        }

        // A [Serializable] class or struct of the game or the stand-ins (not an engine object, not a framework type).
        static bool IsPlain(Type t)
        {
            if ((t.Attributes & TypeAttributes.Serializable) == 0 || t.IsPrimitive || t.IsEnum || typeof(Object).IsAssignableFrom(t)) return false;
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return false;   // Vector2, Color...: as Newtonsoft reads them
            var asm = t.Assembly.GetName().Name;
            return t.Assembly != typeof(object).Assembly && !asm.StartsWith("System") && !asm.StartsWith("Microsoft") && !asm.StartsWith("Newtonsoft");
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // Instantiate: references to objects of the copied tree go to their copies, others are kept; plain data is deep-copied.
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
                if (TryCopy(f.GetValue(src), map, depth, out var v)) f.SetValue(dst, v);
        }

        static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            // A null field stays null in the copy, whereas Unity's serializer gives a
            // [Serializable] class field a new default instance rather than null.
            if (v == null) return true;
            if (v is Object o) { if (map.TryGetValue(o, out var m)) result = m; return true; }
            var t = v.GetType();
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) if (TryCopy(a.GetValue(i), map, depth, out var e)) copy.SetValue(e, i);
                result = copy;
                return true;
            }
            if (IsList(t))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) copy.Add(TryCopy(item, map, depth, out var e) ? e : null);
                result = copy;
                return true;
            }
            if (IsPlain(t))
            {
                if (depth >= 10) return false;
                result = Create(t);
                CopyFields(v, result, map, depth + 1);
                return true;
            }
            return t.IsValueType || v is string;   // other values as they are; other classes are not serialized
        }

        // Resources: sets the fields named in a JSON object. root != null: a prefab, whose GameObject/Component paths are inside it.
        internal static void ReadFields(object obj, JObject json, GameObject root, string where)
        {
            var fields = SerializedFields(obj.GetType());
            foreach (var p in json.Properties())
            {
                if (p.Name == "script") continue;
                var f = fields.FirstOrDefault(x => x.Name == p.Name);
                if (f == null) { Debug.LogWarning("[resources] " + where + ": " + obj.GetType().Name + " has no serialized field " + p.Name); continue; }
                try { f.SetValue(obj, Read(p.Value, f.FieldType, root, where)); }
                catch (Exception e) { Debug.LogWarning("[resources] " + where + ": field " + p.Name + ": " + e.Message); }
            }
        }

        static object Read(JToken tok, Type type, GameObject root, string where)
        {
            if (tok == null || tok.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) return Resources.Resolve((string)tok, type, root);
            if (type.IsEnum)
                return tok.Type == JTokenType.String ? Enum.Parse(type, (string)tok, true) : Enum.ToObject(type, tok.ToObject<long>());
            if (type.IsArray)
            {
                var items = (JArray)tok;
                var a = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(Read(items[i], type.GetElementType(), root, where), i);
                return a;
            }
            if (IsList(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (JArray)tok) list.Add(Read(item, type.GetGenericArguments()[0], root, where));
                return list;
            }
            if (IsPlain(type) && tok is JObject jo)
            {
                var obj = Create(type);
                ReadFields(obj, jo, root, where);
                return obj;
            }
            return tok.ToObject(type);
        }
    }
}
