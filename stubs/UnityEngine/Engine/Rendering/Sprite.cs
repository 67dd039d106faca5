// Stand-in for Unity: Sprite is a rectangle of a Texture2D with a pivot, pixels-per-unit and border, as data; no
// atlas packing (textureRect equals rect) and no sprite mesh.
using System;

namespace UnityEngine
{
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public partial class Sprite : Object
    {
        private Texture2D _texture;
        private Rect _rect;
        private Vector2 _pivotPixels;
        private float _pixelsPerUnit;
        private Vector4 _border;

        private Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);

        /// <summary>pivot is given relative to the rect (0..1) as in Unity; the sprite's pivot property is in pixels.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            if (texture == null) return null;
            if (rect.x < 0 || rect.y < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
                throw new ArgumentException("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a " + texture.width + "x" + texture.height + " texture.");
            if (pixelsPerUnit <= 0) throw new ArgumentException("pixelsPerUnit must be set to a positive non-zero value.");
            // extrude and meshType are accepted and dropped, while Unity uses them to build the
            // sprite's outline mesh.
            var s = new Sprite
            {
                _texture = texture,
                _rect = rect,
                _pivotPixels = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                _pixelsPerUnit = pixelsPerUnit,
                _border = border,
            };
            return s;
        }

        public Texture2D texture => _texture;
        public Rect rect => _rect;
        public Rect textureRect => _rect;
        public Vector2 pivot => _pivotPixels;
        public float pixelsPerUnit => _pixelsPerUnit;
        public Vector4 border => _border;

        /// <summary>Local bounds in world units around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(_rect.width / _pixelsPerUnit, _rect.height / _pixelsPerUnit, 0f);
                var center = new Vector3((_rect.width * 0.5f - _pivotPixels.x) / _pixelsPerUnit, (_rect.height * 0.5f - _pivotPixels.y) / _pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
