// Stand-in for Unity's serializer: default values of serialized fields and the deep copy behind Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serial
    {
        static readonly Assembly Engine = typeof(Object).Assembly;
        static readonly Dictionary<(Type, bool), List<FieldInfo>> cache = new Dictionary<(Type, bool), List<FieldInfo>>();

        static bool Framework(Assembly a)
        {
            string n = a.GetName().Name;
            return n.StartsWith("System") || n.StartsWith("Microsoft") || n == "mscorlib" || n == "netstandard" || n.StartsWith("Newtonsoft");
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // A [Serializable] class or struct of the project or the stand-ins (not an engine Object, delegate or framework type).
        static bool IsData(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !t.IsPrimitive && !t.IsEnum
            && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !Framework(t.Assembly);

        static bool Serializable(Type t, bool element = false)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return !element && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), true);
            if (IsList(t)) return !element && Serializable(t.GetGenericArguments()[0], true);
            return (t.IsValueType && t.Assembly == Engine) || IsData(t);
        }

        // copy: the fields Instantiate copies (all fields of the stand-ins' own types, the serialized ones of the project's);
        // otherwise the fields Unity serializes (public or [SerializeField], of a serializable type).
        static List<FieldInfo> Fields(Type type, bool copy)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, copy), out var list)) return list;
                list = new List<FieldInfo>();
                for (Type b = type; b != null && b != typeof(MonoBehaviour) && b != typeof(Behaviour) && b != typeof(Component)
                    && b != typeof(Object) && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
                    foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        bool unity = (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType);
                        if (unity || (copy && b.Assembly == Engine && !typeof(Delegate).IsAssignableFrom(f.FieldType))) list.Add(f);
                    }
                return cache[(type, copy)] = list;
            }
        }

        internal static void Defaults(object o, int depth)
        {
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType(), false))
            {
                Type t = f.FieldType;
                object v = f.GetValue(o);
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t) || (typeof(UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract) || IsData(t)) v = New(t);
                    if (v == null) continue;
                    f.SetValue(o, v);
                }
                if (IsData(t) && !typeof(UnityEventBase).IsAssignableFrom(t) && t.Assembly != Engine)
                {
                    Defaults(v, depth + 1);
                    if (t.IsValueType) f.SetValue(o, v);
                }
            }
        }

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (Exception) { return t.IsValueType ? null : RuntimeHelpers.GetUninitializedObject(t); }
        }

        internal static GameObject Clone(GameObject src, Dictionary<object, object> map)
        {
            var pairs = new List<(Component, Component)>();
            GameObject root = CloneObject(src, null, map, pairs);
            root._name = src._name + "(Clone)";
            foreach (var (o, c) in pairs)
            {
                if (o is Behaviour b) ((Behaviour)c)._enabled = b._enabled;
                foreach (var f in Fields(o.GetType(), true)) f.SetValue(c, Copy(f.GetValue(o), map, 0));
            }
            return root;
        }

        static GameObject CloneObject(GameObject s, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(s._name, true) { _active = s._active };
            map[s] = g;
            foreach (var c in s.components)
            {
                if (c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n._go = g;
                g.components.Add(n);
                map[c] = n;
                if (c is Transform t)
                {
                    var nt = (Transform)n;
                    t.CopyTo(nt);
                    g._transform = nt;
                    nt._parent = parent;
                    parent?._children.Add(nt);
                }
                else pairs.Add((c, n));
                Host.Register(n);
            }
            foreach (var t in s._transform._children.ToArray())
                if (!t._go.destroyed) CloneObject(t._go, g._transform, map, pairs);
            return g;
        }

        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case UnityEventBase e: return e.CloneWith(x => Copy(x, map, depth + 1));
                case Array a:
                    if (a.GetType().GetElementType().IsPrimitive) return a.Clone();
                    var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                    return r;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || (t.IsValueType && t.Assembly == Engine)) return v;
            if (IsList(t))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) l.Add(Copy(x, map, depth + 1));
                return l;
            }
            if (depth > 10 || !IsData(t)) return v;
            object n = t.IsValueType ? v : New(t);
            foreach (var f in Fields(t, true)) f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
            return n;
        }
    }
}
