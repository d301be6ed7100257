// Stand-in for Unity's Transform: a real parent/child tree (child order, Find by path, SetParent with or without
// keeping the world values) holding local position/rotation/scale; world values follow the parent chain.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = new Vector3(1f, 1f, 1f);

        internal Transform() { }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while ((object)t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == parentT) return;
            for (Transform t = p; (object)t != null; t = t.parentT)
                if (t == this) { Debug.LogError("Cannot make a transform a child of itself"); return; }
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            bool wasActive = go.activeInHierarchy;
            if ((object)parentT != null) parentT.children.Remove(this);
            else Engine.roots.Remove(go);
            parentT = p;
            if ((object)p != null) { p.children.Add(this); go.dontDestroy = false; }
            else if (!go.IsPrefabPart) { Engine.roots.Add(go); go.sceneHandle = SceneManagement.SceneManager.activeHandle; }
            if ((object)p != null) go.sceneHandle = p.root.go.sceneHandle;
            if (worldPositionStays)
            {
                rotation = wr;
                Vector3 ps = (object)parentT == null ? Vector3.one : parentT.lossyScale;
                localScl = Div(ws, ps);
                position = wp;
            }
            if (wasActive != go.activeInHierarchy) Engine.ActiveChanged(go, !wasActive);
        }

        public int GetSiblingIndex() => (object)parentT != null ? parentT.children.IndexOf(this) : Engine.roots.IndexOf(go);
        public void SetSiblingIndex(int index)
        {
            if ((object)parentT != null) Move(parentT.children, this, index);
            else Move(Engine.roots, go, index);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        static void Move<T>(List<T> list, T item, int index)
        {
            if (!list.Remove(item)) return;
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), item);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.children) if (c.go.objName == part) { next = c; break; }
                if ((object)next == null) return null;
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // ---- values ----
        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Scales are multiplied component by component along the parent chain, with rotation
        /// ignored. Unity's lossyScale accounts for rotated parents, so the two differ under a
        /// rotated parent whose scale is not uniform. TransformPoint and InverseTransformPoint
        /// inherit the difference.
        /// </summary>
        public Vector3 lossyScale => (object)parentT == null ? localScl : Mul(parentT.lossyScale, localScl);

        public Vector3 position
        {
            get => (object)parentT == null ? localPos : parentT.TransformPoint(localPos);
            set => localPosition = (object)parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => (object)parentT == null ? localRot : parentT.rotation * localRot;
            set => localRotation = (object)parentT == null ? value : Inverse(parentT.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Mul(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Div(Inverse(rotation) * (p - position), lossyScale);
        public void LookAt(Vector3 target)
        {
            Vector3 d = target - position;
            if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d);
        }

        static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n <= 0f) return Quaternion.identity;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }
        internal static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        internal static Vector2 Mul2(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
        static Vector3 Div(Vector3 a, Vector3 b) =>
            new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
    }

    // Stand-in for Unity's RectTransform: anchors, pivot, sizeDelta and anchoredPosition kept as plain values;
    // rect is worked out from the size (the parent's size where anchors stretch) and the pivot.
    public sealed class RectTransform : Transform
    {
        internal Vector2 anchorMinV = new Vector2(0.5f, 0.5f), anchorMaxV = new Vector2(0.5f, 0.5f);
        internal Vector2 pivotV = new Vector2(0.5f, 0.5f), sizeDeltaV = new Vector2(100f, 100f);

        public RectTransform() { }

        public Vector2 anchorMin { get => anchorMinV; set => anchorMinV = value; }
        public Vector2 anchorMax { get => anchorMaxV; set => anchorMaxV = value; }
        public Vector2 pivot { get => pivotV; set => pivotV = value; }
        public Vector2 sizeDelta { get => sizeDeltaV; set => sizeDeltaV = value; }
        /// <summary>
        /// anchoredPosition is read and written as localPosition x and y whatever the anchors,
        /// pivot or parent size. In Unity it is the pivot's offset from the anchor reference point,
        /// which equals localPosition only when that point coincides with the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPos.x, localPos.y);
            set => localPosition = new Vector3(value.x, value.y, localPos.z);
        }

        Vector2 ParentSize => parentT is RectTransform p ? p.rect.size : Vector2.zero;
        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize;
                float w = (anchorMaxV.x - anchorMinV.x) * ps.x + sizeDeltaV.x;
                float h = (anchorMaxV.y - anchorMinV.y) * ps.y + sizeDeltaV.y;
                return new Rect(-pivotV.x * w, -pivotV.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Mul2(sizeDeltaV, pivotV);
            set
            {
                Vector2 d = value - offsetMin;
                sizeDeltaV -= d;
                anchoredPosition += Mul2(d, Vector2.one - pivotV);
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Mul2(sizeDeltaV, Vector2.one - pivotV);
            set
            {
                Vector2 d = value - offsetMax;
                sizeDeltaV += d;
                anchoredPosition += Mul2(d, pivotV);
            }
        }

    }
}
