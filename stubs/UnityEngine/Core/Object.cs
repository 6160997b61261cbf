// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Coroutine), written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal string _name = "";
        internal bool destroyed;

        public string name
        {
            get => this is Component c && c._go is object ? c._go._name : _name;
            set { if (this is Component c && c._go is object) c._go._name = value; else _name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is Object x ? this == x : o is null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) { if (!(obj is null)) Host.destroyQueue.Add(obj); }
        public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);
        /// <summary>
        /// Does nothing in this stub. In Unity it keeps the target's root object alive when a new
        /// scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var g in Host.objects)
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (var c in g.components)
                        if (!c.destroyed && c is T t) return t;
            return null;
        }

        /// <summary>
        /// This stub copies only a GameObject original. Unity also accepts a component: it clones
        /// that component's whole GameObject and returns the matching component of the copy.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Serial.Clone(original as GameObject, map);
            if (copy.activeInHierarchy) Host.Activate(copy, true);
            return (T)map[original];
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool _active = true;
        internal Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            _name = name;
            Host.objects.Add(this);
            AddComponent(typeof(Transform));
        }
        internal GameObject(string name, bool bare) { _name = name; Host.objects.Add(this); }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (_transform?._parent is null || _transform._parent._go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_active == value) return;
            bool was = activeInHierarchy;
            _active = value;
            if (was != activeInHierarchy) Host.Activate(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return Transform.Add(this, componentType);
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.type != null && GetComponent(r.type) is null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c._go = this;
            components.Add(c);
            Host.Register(c);
            Serial.Defaults(c, 0);
            if (c is MonoBehaviour m) Host.Wake(m);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => Collect<T>(new[] { this }, true, false).ToArray();
        public T GetComponentInParent<T>() => Collect<T>(Up(), false, true).FirstOrDefault();
        public T[] GetComponentsInParent<T>() => Collect<T>(Up(), false, false).ToArray();

        IEnumerable<GameObject> Up() { for (var t = _transform; t is object; t = t._parent) yield return t._go; }
        static List<T> Collect<T>(IEnumerable<GameObject> gos, bool includeInactive, bool first)
        {
            var r = new List<T>();
            foreach (var g in gos)
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                foreach (var c in g.components)
                    if (!c.destroyed && c is T t) { r.Add(t); if (first) return r; }
            }
            return r;
        }
    }

    public class Component : Object
    {
        internal GameObject _go;
        public GameObject gameObject => _go;
        public Transform transform => _go._transform;
        public T GetComponent<T>() => _go.GetComponent<T>();
        public T[] GetComponents<T>() => _go.GetComponents<T>();
        public T GetComponentInParent<T>() => _go.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>() => _go.GetComponentsInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour m) Host.EnabledChanged(m); }
        }
        public bool isActiveAndEnabled => _enabled && _go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;

        public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Time.time + time));
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Host.coroutines) if (ReferenceEquals(c.owner, this) && c.root == routine) c.done = true; }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Coroutine wait;
        internal bool done;
        internal int frame;
    }
}
