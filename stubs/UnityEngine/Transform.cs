// Stand-in for the game engine's Transform and RectTransform (UnityEngine): a parent-child
// hierarchy of local position, rotation and scale, with world values derived through the parents.
// A RectTransform's anchoredPosition is its local x and y, with its pivot in its centre.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        [System.NonSerialized] internal Transform parentTransform;
        [System.NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        internal virtual void CopyFrom(Transform t)
        {
            localPosition = t.localPosition; localRotation = t.localRotation; localScale = t.localScale;
            parentTransform = t.parentTransform;
            children.AddRange(t.children);
        }

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        internal IEnumerable<Transform> Walk()
        {
            yield return this;
            foreach (var c in children.ToArray())
                foreach (var t in c.Walk()) yield return t;
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            v = Quaternion.Inverse(localRotation) * (v - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Runtime.Reparented(gameObject);
        }

        public void SetSiblingIndex(int index)
        {
            // A root Transform keeps its place here, while Unity moves a root object among the
            // root objects of its scene.
            if (parentTransform == null) return;
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        /// <summary>The child at a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string path) => Find(path);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r) sizeDelta = r.sizeDelta;
        }

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        /// <summary>Bottom left, top left, top right, bottom right, in world space.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
