// Stand-in for Unity: RectTransform for real - anchors, pivot, anchoredPosition, sizeDelta, offsetMin/Max and rect
// computed from the parent RectTransform's rect (with no RectTransform parent the parent rect is the screen,
// Rect(0, 0, Screen.width, Screen.height), as for a screen-space canvas, so world units are screen pixels);
// local/world corners; SetSizeWithCurrentAnchors, SetInsetAndSizeFromParentEdge; sends
// OnRectTransformDimensionsChange when a size changes. No layout driving (DrivenRectTransformTracker records nothing).
using System;

namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }

        public delegate void ReapplyDrivenProperties(RectTransform driven);
        public static event ReapplyDrivenProperties reapplyDrivenProperties;

        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchoredPosition = Vector2.zero;
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        internal Rect ParentRect()
        {
            if (m_Parent is RectTransform p) return p.rect;
            // With no RectTransform parent, the screen rect stands in for the parent rect, unlike
            // Unity, which takes a zero parent size there, so stretched anchors and
            // SetSizeWithCurrentAnchors give other sizes for such an object.
            return new Rect(0f, 0f, Screen.width, Screen.height);
        }

        Vector2 AnchorReference()
        {
            var pr = ParentRect();
            return new Vector2(
                pr.x + pr.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
                pr.y + pr.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
        }

        internal override Vector3 GetLocalPosition()
        {
            var r = AnchorReference();
            return new Vector3(r.x + m_AnchoredPosition.x, r.y + m_AnchoredPosition.y, m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 v)
        {
            var r = AnchorReference();
            m_AnchoredPosition = new Vector2(v.x - r.x, v.y - r.y);
            m_LocalPosition = new Vector3(0f, 0f, v.z);
        }

        Vector2 Size()
        {
            var pr = ParentRect();
            return new Vector2(pr.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x,
                               pr.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
        }

        public Rect rect
        {
            get
            {
                var s = Size();
                return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y);
            }
        }

        void Change(Action set)
        {
            var before = Size();
            set();
            hasChanged = true;
            var after = Size();
            if (before.x != after.x || before.y != after.y) NotifyDimensionsChanged();
        }

        public Vector2 anchorMin { get => m_AnchorMin; set => Change(() => m_AnchorMin = value); }
        public Vector2 anchorMax { get => m_AnchorMax; set => Change(() => m_AnchorMax = value); }
        public Vector2 sizeDelta { get => m_SizeDelta; set => Change(() => m_SizeDelta = value); }
        public Vector2 pivot { get => m_Pivot; set { m_Pivot = value; hasChanged = true; } }

        public Vector2 anchoredPosition
        {
            get => m_AnchoredPosition;
            set { m_AnchoredPosition = value; hasChanged = true; }
        }

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z);
            set { m_AnchoredPosition = new Vector2(value.x, value.y); m_LocalPosition = new Vector3(0f, 0f, value.z); hasChanged = true; }
        }

        public Vector2 offsetMin
        {
            get => m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set => Change(() =>
            {
                var d = value - offsetMin;
                m_SizeDelta -= d;
                m_AnchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot);
            });
        }

        public Vector2 offsetMax
        {
            get => m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set => Change(() =>
            {
                var d = value - offsetMax;
                m_SizeDelta += d;
                m_AnchoredPosition += Vector2.Scale(d, m_Pivot);
            });
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var pr = ParentRect();
            Change(() =>
            {
                if (axis == Axis.Horizontal) m_SizeDelta.x = size - pr.width * (m_AnchorMax.x - m_AnchorMin.x);
                else m_SizeDelta.y = size - pr.height * (m_AnchorMax.y - m_AnchorMin.y);
            });
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            bool vertical = edge == Edge.Top || edge == Edge.Bottom;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float a = end ? 1f : 0f;
            Change(() =>
            {
                if (vertical)
                {
                    m_AnchorMin.y = a; m_AnchorMax.y = a; m_SizeDelta.y = size;
                    m_AnchoredPosition.y = end ? -inset - size * (1f - m_Pivot.y) : inset + size * m_Pivot.y;
                }
                else
                {
                    m_AnchorMin.x = a; m_AnchorMax.x = a; m_SizeDelta.x = size;
                    m_AnchoredPosition.x = end ? -inset - size * (1f - m_Pivot.x) : inset + size * m_Pivot.x;
                }
            });
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
                return;
            }
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            if (fourCornersArray == null || fourCornersArray.Length < 4) return;
            var m = localToWorldMatrix;
            for (int i = 0; i < 4; i++) fourCornersArray[i] = m.MultiplyPoint3x4(fourCornersArray[i]);
        }

        internal override void OnParentChangedInternal() => NotifyDimensionsChanged();

        /// <summary>Sends OnRectTransformDimensionsChange here and to the children whose size follows this one.</summary>
        internal void NotifyDimensionsChanged()
        {
            if (IsDestroyed || m_GameObject == null) return;
            if (m_GameObject.activeInHierarchy) GameObject.SendToAll(m_GameObject, "OnRectTransformDimensionsChange");
            foreach (var c in m_Children.ToArray())
                if (c is RectTransform rt && (rt.m_AnchorMin.x != rt.m_AnchorMax.x || rt.m_AnchorMin.y != rt.m_AnchorMax.y))
                    rt.NotifyDimensionsChanged();
        }

        internal static void ResetStatics() => reapplyDrivenProperties = null;
    }

    [Flags]
    public enum DrivenTransformProperties
    {
        None = 0, All = -1, AnchoredPositionX = 2, AnchoredPositionY = 4, AnchoredPositionZ = 8, Rotation = 16,
        ScaleX = 32, ScaleY = 64, ScaleZ = 128, AnchorMinX = 256, AnchorMinY = 512, AnchorMaxX = 1024,
        AnchorMaxY = 2048, SizeDeltaX = 4096, SizeDeltaY = 8192, PivotX = 16384, PivotY = 32768,
        AnchoredPosition = 6, AnchoredPosition3D = 14, Scale = 224, AnchorMin = 768, AnchorMax = 3072,
        Anchors = 3840, SizeDelta = 12288, Pivot = 49152
    }

    public partial struct DrivenRectTransformTracker
    {
        /// <summary>
        /// Records nothing, unlike Unity, where the tracker marks these properties as driven so the
        /// Editor does not let them be edited or saved.
        /// </summary>
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
        public void Clear() { }
        /// <summary>
        /// Reverts nothing, unlike Unity, which can restore the values the properties had before
        /// they were driven when revertValues is true.
        /// </summary>
        public void Clear(bool revertValues) { }
    }
}
