// Stand-in for the Unity engine's objects: Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name;
        public virtual string name { get { return _name; } set { _name = value; } }

        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) { return a is null ? !b : b is null ? !a : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object o) { Host.dead.Add(o); }
        public static void DestroyImmediate(Object o) { Host.Kill(o); }
        public static Object Instantiate(Object o) { return Host.Clone(o); }
        public static T Instantiate<T>(T o) where T : Object { return (T)Host.Clone(o); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Host.all.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.comps.Where(c => c.on).Prepend<Object>(g)).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool self = true, prefab;
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            // Every new object gets a RectTransform here, unlike Unity, where a new GameObject
            // gets a plain Transform.
            transform = new RectTransform { gameObject = this };
            comps.Add(transform);
            Host.all.Add(this);
        }

        public bool activeSelf { get { return self; } }
        public bool activeInHierarchy { get { var p = transform.p; return self && !destroyed && (p is null ? !prefab : p.gameObject.activeInHierarchy); } }
        public void SetActive(bool value) { self = value; Host.Sync(this); }

        public Component AddComponent(Type t)
        {
            var c = Host.Create(t);
            c.gameObject = this;
            comps.Add(c);
            Host.Sync(this);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public T GetComponent<T>() { return comps.OfType<T>().FirstOrDefault(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            Collect(r, includeInactive);
            return r.ToArray();
        }
        void Collect<T>(List<T> r, bool all)
        {
            if (!all && !activeInHierarchy) return;
            r.AddRange(comps.OfType<T>());
            foreach (var k in transform.kids) k.gameObject.Collect(r, all);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool hit = false;
            if (activeInHierarchy)
                foreach (var c in comps.ToArray())
                {
                    var m = Host.Method(c.GetType(), methodName);
                    if (m == null) continue;
                    hit = true;
                    Host.Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
                }
            // The stub throws when no component has the method, unlike Unity, which logs an error
            // instead.
            if (!hit && options == SendMessageOptions.RequireReceiver) throw new MissingMethodException(name, methodName);
        }
    }

    public class Component : Object
    {
        internal bool awoken, on, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        internal virtual bool En { get { return true; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        bool en = true;
        public bool enabled { get { return en; } set { en = value; Host.Sync(gameObject); } }
        internal override bool En { get { return en; } }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// The routine runs up to its first yield even on an inactive object, and Resume then ends
        /// it. Unity refuses to start a coroutine there and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Host.Start(this, routine); }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator e;
        internal object wait;
        internal float until;
        internal int at;
        internal bool done;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
