// Stand-in for Unity's engine loop: the host API the player and tests drive (frames, lifecycle, coroutines, Invoke, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Camera> cameras = new List<Camera>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame = -1;
        static bool quitDone, pruning;
        static readonly Dictionary<(Type, string), MethodInfo> magic = new Dictionary<(Type, string), MethodInfo>();

        public static event Action Tick;
        public static bool QuitRequested { get; internal set; }
        public static Func<string> ReadLine = Console.ReadLine;
        public static string PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "player-data");
        public static string DataPath = Path.Combine(AppContext.BaseDirectory, "Data");
        public static Action<string, string> Log = (type, message) => Console.Error.WriteLine(type == "Log" ? message : type + ": " + message);
        public static int ScreenWidth = 1920, ScreenHeight = 1080;

        public static IEnumerable<GameObject> RootObjects => objects.Where(g => !g.destroyed && g._transform._parent is null).ToList();

        /// <summary>
        /// Frames run only when the caller calls Frame. The first frame, or the first one after
        /// Reset, gets a delta of 1/60 second instead of a measured time.
        /// </summary>
        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            float dt = lastFrame < 0 ? 1f / 60 : (float)(now - lastFrame);
            lastFrame = now;
            RunFrame(dt);
        }

        public static void Frame(float deltaTime)
        {
            lastFrame = clock.Elapsed.TotalSeconds;
            RunFrame(deltaTime);
        }

        static void RunFrame(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            if (Tick != null)
                foreach (Action a in Tick.GetInvocationList()) Safe(a);
            for (bool any = true; any;)
            {
                any = false;
                foreach (var m in behaviours.ToArray())
                    if (!m.started && m.awoken && Live(m)) { m.started = true; any = true; Call(m, "Start"); }
            }
            foreach (var m in behaviours.ToArray()) if (m.started && Live(m)) Call(m, "Update");
            foreach (var m in behaviours.ToArray()) if (m.started && Live(m)) Call(m, "LateUpdate");
            // Coroutines resume here, after every LateUpdate. In Unity, a coroutine that yielded
            // null resumes after Update and before LateUpdate, so code that depends on that order
            // behaves differently here.
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.frame == Time.frameCount || (c.wait != null && !c.wait.done)) continue;
                c.wait = null;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var i in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(i);
                if (i.target.destroyed) continue;
                var mi = Method(i.target.GetType(), i.method, typeof(Object));
                if (mi == null) Debug.LogError($"Trying to Invoke method: {i.target.GetType().Name}.{i.method} couldn't be called.");
                else Safe(() => mi.Invoke(i.target, null));
            }
            while (destroyQueue.Count > 0)
            {
                var q = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in q) DestroyNow(o);
            }
            UI.HorizontalOrVerticalLayoutGroup.LayoutAll();
            if (pruning)
            {
                pruning = false;
                objects.RemoveAll(g => g.destroyed);
                behaviours.RemoveAll(m => m.destroyed);
                cameras.RemoveAll(c => c.destroyed);
            }
            Input.EndFrame();
        }

        public static void Quit()
        {
            if (quitDone) return;
            quitDone = true;
            foreach (var m in behaviours.ToArray()) if (!m.destroyed) Call(m, "OnApplicationQuit");
        }

        public static void Reset()
        {
            foreach (var g in RootObjects) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); cameras.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            Time.time = Time.deltaTime = 0; Time.frameCount = 0;
            lastFrame = -1;
            Input.Clear();
            Cursor.visible = true; Cursor.texture = null;
            QuitRequested = false; quitDone = false;
            EventSystems.EventSystem.current = null;
        }

        static bool Live(MonoBehaviour m) => !m.destroyed && m._enabled && m._go.activeInHierarchy;

        internal static void Safe(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static MethodInfo Method(Type type, string name, Type stop)
        {
            lock (magic)
            {
                if (magic.TryGetValue((type, name), out var mi)) return mi;
                for (Type t = type; mi == null && t != null && t != stop; t = t.BaseType)
                    mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                return magic[(type, name)] = mi;
            }
        }

        /// <summary>
        /// A message method that returns IEnumerator, such as a coroutine Start, is invoked but its
        /// enumerator is dropped, so its body never runs. Unity runs such a Start as a coroutine.
        /// </summary>
        internal static void Call(MonoBehaviour m, string name)
        {
            var mi = Method(m.GetType(), name, typeof(MonoBehaviour));
            if (mi != null) Safe(() => mi.Invoke(m, null));
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour m) behaviours.Add(m);
            if (c is Camera cam) cameras.Add(cam);
        }

        internal static void Wake(MonoBehaviour m)
        {
            if (m.destroyed || !m._go.activeInHierarchy) return;
            if (!m.awoken) { m.awoken = true; Call(m, "Awake"); }
            if (m._enabled && !m.onEnabled && !m.destroyed && m._go.activeInHierarchy) { m.onEnabled = true; Call(m, "OnEnable"); }
        }

        static void Disable(MonoBehaviour m)
        {
            foreach (var c in coroutines) if (ReferenceEquals(c.owner, m)) c.done = true;
            if (m.onEnabled) { m.onEnabled = false; Call(m, "OnDisable"); }
        }

        internal static void Activate(GameObject go, bool active)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour m)
                {
                    if (active != go.activeInHierarchy) return;
                    if (active) Wake(m); else Disable(m);
                }
            foreach (var t in go._transform._children.ToArray())
                if (t._go._active && !t._go.destroyed) Activate(t._go, active);
        }

        internal static void EnabledChanged(MonoBehaviour m)
        {
            if (!m.awoken || m.destroyed || !m._go.activeInHierarchy) return;
            if (m._enabled && !m.onEnabled) { m.onEnabled = true; Call(m, "OnEnable"); }
            else if (!m._enabled && m.onEnabled) { m.onEnabled = false; Call(m, "OnDisable"); }
        }

        internal static void DimensionsChanged(RectTransform rt, Vector2 old)
        {
            Vector2 now = rt.rect.size;
            if (now.x == old.x && now.y == old.y) return;
            if (rt._go.activeInHierarchy)
                foreach (var c in rt._go.components.ToArray())
                    if (c is MonoBehaviour m && m.awoken && !m.destroyed) Call(m, "OnRectTransformDimensionsChange");
            foreach (var t in rt._children.ToArray())
                if (t is RectTransform ct) DimensionsChanged(ct, ct.SizeFor(old));
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            pruning = true;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Activate(go, false);
                Kill(go);
                go._transform._parent?._children.RemoveAll(t => ReferenceEquals(t, go._transform));
            }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour m) Destroying(m);
                c._go.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void Destroying(MonoBehaviour m)
        {
            Disable(m);
            if (m.awoken) Call(m, "OnDestroy");
        }

        static void Kill(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour m) Destroying(m);
            foreach (var t in go._transform._children.ToArray()) Kill(t._go);
            foreach (var c in go.components) c.destroyed = true;
            go.destroyed = true;
            invokes.RemoveAll(i => ReferenceEquals(i.target._go, go));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour m, IEnumerator routine)
        {
            if (!m._go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{m.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = m, root = routine, frame = Time.frameCount };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
                if (c.done) return;
                if (!moved) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator e) { c.stack.Push(e); continue; }
                if (y is Coroutine w) c.wait = w;
                c.frame = Time.frameCount;
                return;
            }
        }
    }
}
