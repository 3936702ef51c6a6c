// Stand-in for the Unity engine's player loop, the host's side: frames, lifecycle, coroutines, Instantiate, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal static List<Object> dead = new List<Object>();
        static List<Coroutine> cos = new List<Coroutine>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int frames, step;
        internal static string scene = "Main", loading;

        public static event Action BeforeFrame;
        public static event Action<string> SceneLoaded;

        public static void RunFrame()
        {
            BeforeFrame?.Invoke();
            frames++;
            int f = ++step;
            foreach (var c in Comps()) if (c.on && !c.started) { c.started = true; Call(c, "Start"); }
            foreach (var c in Comps()) if (c.on && c.started) Call(c, "Update");
            Resume(c => c.wait is WaitForEndOfFrame ? false : c.wait is WaitForSeconds ? Time.time >= c.until - 1e-4f
                : c.wait is WWW w ? w.isDone : c.wait is Coroutine k ? k.done : c.at < f);
            int e = ++step;
            Resume(c => c.wait is WaitForEndOfFrame && c.at < e);
            while (dead.Count > 0)
            {
                var d = dead.ToArray();
                dead.Clear();
                foreach (var o in d) Kill(o);
            }
            if (loading != null)
            {
                var s = loading;
                loading = null;
                Wipe();
                scene = s;
                SceneLoaded?.Invoke(s);
            }
            Input.mouseButtonDown = Input.mouseButtonUp = false;
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }

        public static bool RunUntil(Func<bool> done, double timeoutSeconds = 10)
        {
            var sw = Stopwatch.StartNew();
            while (!done() && sw.Elapsed.TotalSeconds < timeoutSeconds) { RunFrame(); Thread.Sleep(1); }
            return done();
        }

        public static void Settle()
        {
            RunFrames(2);
            RunUntil(() => dead.Count == 0 && loading == null && !cos.Any(c => !c.done
                && (c.wait is WWW || c.wait is WaitForSeconds || c.wait is WaitForEndOfFrame)));
        }

        public static void Clear()
        {
            Wipe();
            cos.Clear();
            dead.Clear();
            loading = null;
            scene = "Main";
            frames = 0;
            Input.touches = new Touch[0];
            Input.mousePosition = Vector3.zero;
            Input.mouseButtonDown = Input.mouseButtonUp = false;
            Screen.width = 1080;
            Screen.height = 1920;
            Application.platform = RuntimePlatform.LinuxPlayer;
            PlayerPrefs.DeleteAll();
            WebCamTexture.PictureFile = null;
        }

        public static void MakePrefab(GameObject root)
        {
            root.prefab = true;
            foreach (var c in root.GetComponentsInChildren<Component>(true)) c.on = false;
        }

        static void Wipe() { foreach (var g in all.ToArray()) if (g.transform.p is null && !g.prefab) Kill(g); }

        static Component[] Comps() { return all.ToArray().SelectMany(g => g.comps.ToArray()).ToArray(); }

        internal static MethodInfo Method(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out var m)) return m;
            for (var b = t; m == null && b != null; b = b.BaseType)
                m = b.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(t, name)] = m;
        }

        internal static object Invoke(object o, MethodInfo m, object[] args)
        {
            return m.Invoke(o, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        static void Call(Component c, string name)
        {
            var m = Method(c.GetType(), name);
            if (m != null && Invoke(c, m, null) is IEnumerator e && c is MonoBehaviour b) Start(b, e);
        }

        internal static void Sync(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
            {
                if (g.activeInHierarchy && !c.awoken) { c.awoken = true; Call(c, "Awake"); }
                bool w = g.activeInHierarchy && c.En && !c.destroyed;
                if (w != c.on) { c.on = w; Call(c, w ? "OnEnable" : "OnDisable"); }
            }
            if (!g.activeInHierarchy) foreach (var c in cos) c.done |= ReferenceEquals(c.owner.gameObject, g);
            foreach (var k in g.transform.kids.ToArray()) Sync(k.gameObject);
        }

        internal static void Kill(Object o)
        {
            if (!o) return;
            var g = o as GameObject;
            var cs = g is null ? (o is Component k ? new[] { k } : new Component[0]) : g.GetComponentsInChildren<Component>(true);
            foreach (var c in cs) if (c.on) { c.on = false; Call(c, "OnDisable"); }
            foreach (var c in cs)
            {
                if (c.awoken && !c.destroyed) Call(c, "OnDestroy");
                c.destroyed = true;
                if (g is null) c.gameObject.comps.Remove(c);
                else if (c is Transform t) { t.gameObject.destroyed = true; all.Remove(t.gameObject); }
            }
            if (!(g is null)) g.transform.p?.kids.Remove(g.transform);
            o.destroyed = true;
        }

        internal static Component Create(Type t)
        {
            Screen.constructing = true;
            try { return (Component)Activator.CreateInstance(t, true); }
            finally { Screen.constructing = false; }
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator e)
        {
            var c = new Coroutine { owner = owner, e = e };
            cos.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.done = true;
            if (!c.e.MoveNext())
            {
                foreach (var q in cos.ToArray()) if (q.wait == c && !q.done) Step(q);
                return;
            }
            c.done = false;
            c.at = step;
            c.wait = c.e.Current;
            if (c.wait is WaitForSeconds s) c.until = Time.time + s.seconds;
            if (c.wait is IEnumerator e && ((Coroutine)(c.wait = Start(c.owner, e))).done) Step(c);
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var c in cos.ToArray())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
                if (!c.done && ready(c)) Step(c);
            }
            cos.RemoveAll(c => c.done);
        }

        internal static Object Clone(Object o)
        {
            var m = new Dictionary<object, object>();
            var src = o as GameObject ?? ((Component)o).gameObject;
            var g = Copy(src, null, m);
            foreach (var kv in m.ToArray())
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, m);
            g.self = src.self;
            Sync(g);
            return (Object)m[o];
        }

        static GameObject Copy(GameObject s, Transform p, Dictionary<object, object> m)
        {
            // The copy keeps the source's name unchanged, unlike Unity, where Instantiate appends
            // "(Clone)" to the name of the returned root object.
            var g = new GameObject(s.name) { self = !(p is null) && s.self };
            RectTransform t = (RectTransform)g.transform, u = (RectTransform)s.transform;
            m[s] = g;
            m[u] = t;
            t.localPosition = u.localPosition;
            t.localScale = u.localScale;
            t.rz = u.rz;
            t.sizeDelta = u.sizeDelta;
            if (!(p is null)) { t.p = p; p.kids.Add(t); }
            foreach (var c in s.comps)
                if (!(c is Transform))
                {
                    var n = Create(c.GetType());
                    n.gameObject = g;
                    g.comps.Add(n);
                    m[c] = n;
                }
            foreach (var k in u.kids) Copy(k.gameObject, t, m);
            return g;
        }

        static void CopyFields(object a, object b, Dictionary<object, object> m)
        {
            // Fields that hold a UnityEvent or a delegate are not copied and keep the fresh
            // component's values in this stub. Unity's Instantiate copies a serialized UnityEvent
            // together with its persistent listeners.
            for (var t = a.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if ((t.Assembly == typeof(Object).Assembly || (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)
                        && !typeof(UnityEvent).IsAssignableFrom(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        f.SetValue(b, Map(f.GetValue(a), m));
        }

        static object Map(object v, Dictionary<object, object> m)
        {
            if (v is Object && m.TryGetValue(v, out var c)) return c;
            if (v is Array a)
            {
                a = (Array)a.Clone();
                if (!a.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < a.Length; i++) a.SetValue(Map(a.GetValue(i), m), i);
                return a;
            }
            if (v is IList l)
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) n.Add(Map(x, m));
                return n;
            }
            // A dictionary in a copied field is duplicated here through its constructor. Unity
            // does not serialize dictionaries, so its clone keeps whatever the field initializer
            // gives.
            return v is IDictionary ? Activator.CreateInstance(v.GetType(), v) : v;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        /// <summary>
        /// This stub carries only the scene's name, while Unity's Scene also offers members such as
        /// buildIndex, path and isLoaded.
        /// </summary>
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Host.loading = sceneName; }
        public static Scene GetActiveScene() { return new Scene { name = Host.scene }; }
    }
}
