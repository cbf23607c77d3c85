// Stand-in for Unity's Transform/RectTransform: a parent/child hierarchy whose world and local poses stay consistent.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 scale = Vector3.one;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        protected Transform() { }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value.Normalized(); }
        }

        public Vector3 localScale
        {
            get { return scale; }
            set { scale = value; }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set
            {
                Quaternion world = value.Normalized();
                localRot = parentTransform == null ? world : (Quaternion.Inverse(parentTransform.rotation) * world).Normalized();
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRot.eulerAngles; }
            set { localRot = Quaternion.Euler(value); }
        }

        // Product of the scales up the hierarchy (rotation ignored, as an approximation).
        public Vector3 lossyScale => parentTransform == null ? scale : Vector3.Scale(parentTransform.lossyScale, scale);

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount => children.Count;

        /// <summary>
        /// An index outside 0..childCount-1 throws the List indexer's ArgumentOutOfRangeException
        /// here, whereas Unity throws a UnityException ("Transform child out of bounds").
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        // Keeps the world pose (worldPositionStays = true).
        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTransform))
                return;
            for (Transform t = p; t != null; t = t.parentTransform)
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make " + name + " a child of itself or of its own child.");
                    return;
                }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            SetParentRaw(p);
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                // The kept world scale is divided per axis by the new parent's lossyScale, leaving
                // the parent's rotation out, so under a rotated, non-uniformly scaled parent the
                // result differs from Unity's.
                scale = p == null ? worldScale : Vector3.Unscale(worldScale, p.lossyScale);
            }
            Lifecycle.SyncTree(gameObject);
        }

        internal Transform Root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null)
                    t = t.parentTransform;
                return t;
            }
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = localPos + localRot * Vector3.Scale(scale, p);
            return parentTransform == null ? q : parentTransform.TransformPoint(q);
        }

        internal Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 q = parentTransform == null ? world : parentTransform.InverseTransformPoint(world);
            return Vector3.Unscale(Quaternion.Inverse(localRot) * (q - localPos), scale);
        }

        // Re-links the hierarchy only: no pose change, no engine messages.
        internal void SetParentRaw(Transform p)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
        }

        internal void CopyPose(Transform source)
        {
            localPos = source.localPos;
            localRot = source.localRot;
            scale = source.scale;
            if (this is RectTransform rect && source is RectTransform from)
                rect.sizeDelta = from.sizeDelta;
        }

        // Replaces `old` in its hierarchy (Transform -> RectTransform swap).
        internal void TakeOver(Transform old)
        {
            CopyPose(old);
            parentTransform = old.parentTransform;
            if (parentTransform != null)
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            old.children.Clear();
            old.parentTransform = null;
            foreach (Transform child in children)
                child.parentTransform = this;
        }
    }

    public sealed class RectTransform : Transform
    {
        RectTransform() { }

        // Anchors and pivot are not modelled: the anchored position is the local x, y.
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
    }
}
