// Stand-in for Unity: RectOffset (padding/margin edges) for real.
using System;

namespace UnityEngine
{
    [Serializable]
    public partial class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

        public int horizontal => left + right;
        public int vertical => top + bottom;

        public Rect Add(Rect rect) => new Rect(rect.x - left, rect.y - top, rect.width + horizontal, rect.height + vertical);
        public Rect Remove(Rect rect) => new Rect(rect.x + left, rect.y + top, rect.width - horizontal, rect.height - vertical);

        public override string ToString() => string.Format("RectOffset (l:{0} r:{1} t:{2} b:{3})", left, right, top, bottom);
    }
}
