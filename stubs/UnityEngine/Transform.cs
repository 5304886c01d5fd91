// Stand-in for Unity's Transform and RectTransform (UnityEngine): hierarchy, local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();
        Vector3 mLocalPosition;
        Quaternion mLocalRotation = Quaternion.identity;
        Vector3 mLocalScale = Vector3.one;

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }
        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = mLocalPosition + mLocalRotation * Vector3.Scale(mLocalScale, p);
            return mParent == null ? local : mParent.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = (mParent == null ? p : mParent.InverseTransformPoint(p)) - mLocalPosition;
            q = Quaternion.Inverse(mLocalRotation) * q;
            return new Vector3(Div(q.x, mLocalScale.x), Div(q.y, mLocalScale.y), Div(q.z, mLocalScale.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public Transform parent { get { return mParent; } set { SetParent(value, true); } }
        public bool IsChildOf(Transform parent) { for (var t = this; t != null; t = t.mParent) if (t == parent) return true; return false; }
        public Transform root { get { var t = this; while (t.mParent != null) t = t.mParent; return t; } }
        public int childCount { get { return mChildren.Count; } }
        public Transform GetChild(int index) { return mChildren[index]; }
        public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == mParent) return;
            var before = Engine.ActiveSnapshot(gameObject);
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (mParent != null) mParent.mChildren.Remove(this); else Engine.RemoveRoot(gameObject);
            mParent = newParent;
            if (newParent != null) newParent.mChildren.Add(this); else Engine.AddRoot(gameObject);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = newParent == null ? Vector3.one : newParent.lossyScale;
                mLocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.ApplyActivation(before);
        }

        /// Finds a child by name or by a path of names ("a/b"), inactive children included.
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.mChildren) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        internal void CopyLocal(Transform from)
        {
            mLocalPosition = from.mLocalPosition;
            mLocalRotation = from.mLocalRotation;
            mLocalScale = from.mLocalScale;
        }
    }

    /// A UI transform: anchoredPosition is the local position, and the rect is sizeDelta centred on the pivot.
    public class RectTransform : Transform
    {
        Vector2 mSizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
        public Vector2 sizeDelta
        {
            get { return mSizeDelta; }
            set
            {
                if (mSizeDelta == value) return;
                mSizeDelta = value;
                // Only a change of sizeDelta sends this message in this stub, unlike Unity, which
                // also sends it when the rect changes for other reasons, such as a change of
                // anchors or a resized parent.
                foreach (var ui in GetComponents<UIBehaviour>()) Engine.CallMessage(ui, "OnRectTransformDimensionsChange", null);
            }
        }
        public Rect rect { get { return new Rect(-mSizeDelta.x / 2, -mSizeDelta.y / 2, mSizeDelta.x, mSizeDelta.y); } }
    }
}
