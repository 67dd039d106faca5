// Stand-in for Unity: Transform for real - local position/rotation/scale, world values computed through the parent
// chain, SetParent (keeping world values or not), children and sibling order, Find by path, the Transform* and
// InverseTransform* maths, Rotate/Translate/RotateAround/LookAt, hasChanged, OnTransformParentChanged and
// OnTransformChildrenChanged. lossyScale ignores skew (product of the scales, as for unrotated parents).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public partial class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public bool hasChanged { get; set; } = true;

        // ---- local values (RectTransform overrides the position part) ----
        internal virtual Vector3 GetLocalPosition() => m_LocalPosition;
        internal virtual void SetLocalPosition(Vector3 v) { m_LocalPosition = v; }

        public Vector3 localPosition
        {
            get => GetLocalPosition();
            set { SetLocalPosition(value); hasChanged = true; }
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set { m_LocalRotation = value; hasChanged = true; }
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set { m_LocalScale = value; hasChanged = true; }
        }

        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        // ---- world values ----
        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(localPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value);
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale
        {
            get
            {
                if (m_Parent == null) return m_LocalScale;
                return Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
            }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(localPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        public Vector3 TransformPoint(Vector3 position) => localToWorldMatrix.MultiplyPoint3x4(position);
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 position) => worldToLocalMatrix.MultiplyPoint3x4(position);
        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public Vector3 TransformDirection(float x, float y, float z) => TransformDirection(new Vector3(x, y, z));
        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;
        public Vector3 InverseTransformDirection(float x, float y, float z) => InverseTransformDirection(new Vector3(x, y, z));
        public Vector3 TransformVector(Vector3 vector) => localToWorldMatrix.MultiplyVector(vector);
        public Vector3 TransformVector(float x, float y, float z) => TransformVector(new Vector3(x, y, z));
        public Vector3 InverseTransformVector(Vector3 vector) => worldToLocalMatrix.MultiplyVector(vector);
        public Vector3 InverseTransformVector(float x, float y, float z) => InverseTransformVector(new Vector3(x, y, z));

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);

        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World) position += translation;
            else position += TransformDirection(translation);
        }

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
        public void Translate(float x, float y, float z, Space relativeTo) => Translate(new Vector3(x, y, z), relativeTo);

        public void Translate(Vector3 translation, Transform relativeTo)
        {
            if (relativeTo != null) position += relativeTo.TransformDirection(translation);
            else position += translation;
        }

        public void Translate(float x, float y, float z, Transform relativeTo) => Translate(new Vector3(x, y, z), relativeTo);

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(dir, worldUp);
        }

        // ---- hierarchy ----
        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount => m_Children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent || IsDestroyed) return;
            if (ReferenceEquals(p, null) == false && p.IsDestroyed) p = null;
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError("Cannot make a transform a child of itself or of its own children.");
                return;
            }
            bool wasActive = m_GameObject.activeInHierarchy;
            Vector3 worldPos = position, worldScale = lossyScale;
            Quaternion worldRot = rotation;
            Transform old = m_Parent;
            if (old != null) old.m_Children.Remove(this);
            m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(this);
                Lifecycle.SetSceneRecursive(this, p.root.m_GameObject.m_SceneHandle);
                if (m_GameObject.m_IsPrefabAsset != p.m_GameObject.m_IsPrefabAsset) Lifecycle.SetPrefabAssetRecursive(this, p.m_GameObject.m_IsPrefabAsset);
            }
            if (worldPositionStays)
            {
                rotation = worldRot;
                position = worldPos;
                if (p != null)
                {
                    var ps = p.lossyScale;
                    localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
                }
                else localScale = worldScale;
            }
            hasChanged = true;
            OnParentChangedInternal();
            Lifecycle.SendRecursive(this, "OnTransformParentChanged");
            if (old != null && !old.IsDestroyed) GameObject.SendToAll(old.m_GameObject, "OnTransformChildrenChanged");
            if (p != null) GameObject.SendToAll(p.m_GameObject, "OnTransformChildrenChanged");
            bool nowActive = m_GameObject.activeInHierarchy;
            if (wasActive != nowActive)
            {
                if (nowActive) Lifecycle.ActivateHierarchy(m_GameObject);
                else Lifecycle.DeactivateHierarchy(m_GameObject);
            }
        }

        internal virtual void OnParentChangedInternal() { }

        static float Div(float a, float b) => Mathf.Abs(b) < 1e-20f ? a : a / b;

        public bool IsChildOf(Transform parent)
        {
            if (ReferenceEquals(parent, null)) return false;
            for (Transform t = this; t != null; t = t.m_Parent)
                if (ReferenceEquals(t, parent)) return true;
            return false;
        }

        public int GetSiblingIndex()
        {
            if (m_Parent != null) return m_Parent.m_Children.IndexOf(this);
            return SceneManagement.SceneManager.RootIndex(this);
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place in this stub, while Unity reorders it among the
            // scene's root objects.
            if (m_Parent == null) return;
            var list = m_Parent.m_Children;
            list.Remove(this);
            if (index < 0) index = 0;
            if (index > list.Count) index = list.Count;
            list.Insert(index, this);
            GameObject.SendToAll(m_Parent.m_GameObject, "OnTransformChildrenChanged");
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Transform Find(string n)
        {
            if (n == null) return null;
            if (n.Length == 0) return this;
            Transform cur = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                if (part == "..") next = cur.m_Parent;
                else
                    foreach (var c in cur.m_Children)
                        if (c.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        [Obsolete] public Transform FindChild(string n) => Find(n);

        /// <summary>
        /// This iterates over a copy taken when the loop starts, so reparenting children inside the
        /// loop skips none of them; Unity's enumerator reads the live children by index.
        /// </summary>
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
    }
}
