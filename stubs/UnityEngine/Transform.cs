// Stand-in for the Unity engine's Transform and RectTransform (2D: position, scale, rotation about Z).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform p;
        internal List<Transform> kids = new List<Transform>();
        internal float rz;
        public Vector3 localPosition, localScale = Vector3.one;

        public Transform parent { get { return p; } set { SetParent(value); } }
        /// <summary>
        /// Local position, scale and rotation are kept, so the world position moves, unlike Unity,
        /// where SetParent(parent) keeps the world position by default.
        /// </summary>
        public void SetParent(Transform t)
        {
            p?.kids.Remove(this);
            p = t;
            t?.kids.Add(this);
            Host.Sync(gameObject);
        }
        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }
        /// <summary>
        /// Only direct children are matched by name, unlike Unity, where the name can be a
        /// slash-separated path.
        /// </summary>
        public Transform Find(string n) { return kids.FirstOrDefault(k => k.name == n); }
        public void SetAsLastSibling() { if (p is null) return; p.kids.Remove(this); p.kids.Add(this); }
        public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }

        public Vector3 localEulerAngles { get { return new Vector3(0, 0, (rz % 360 + 360) % 360); } }
        public void Rotate(Vector3 axis, float angle) { rz += angle * axis.z; }

        public Vector3 position
        {
            get { return p is null ? localPosition : p.ToWorld(localPosition); }
            set { localPosition = p is null ? value : p.ToLocal(value); }
        }
        Vector3 ToWorld(Vector3 v)
        {
            double a = rz * Math.PI / 180;
            float c = (float)Math.Cos(a), s = (float)Math.Sin(a), x = v.x * localScale.x, y = v.y * localScale.y;
            v = new Vector3(x * c - y * s + localPosition.x, x * s + y * c + localPosition.y, v.z + localPosition.z);
            return p is null ? v : p.ToWorld(v);
        }
        Vector3 ToLocal(Vector3 w)
        {
            if (!(p is null)) w = p.ToLocal(w);
            double a = rz * Math.PI / 180;
            float c = (float)Math.Cos(a), s = (float)Math.Sin(a), x = w.x - localPosition.x, y = w.y - localPosition.y;
            return new Vector3((x * c + y * s) / localScale.x, (y * c - x * s) / localScale.y, w.z - localPosition.z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
