// Stands in for UnityEngine.Rect and UnityEngine.Bounds: a screen rectangle and an axis-aligned box.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        /// <summary>
        /// Prints each float in its default format, where Unity's Rect.ToString shows two decimal
        /// places.
        /// </summary>
        public override string ToString() { return "(x:" + x + ", y:" + y + ", width:" + width + ", height:" + height + ")"; }
    }

    public struct Bounds
    {
        internal Vector3 center;

        public Vector3 size { get; internal set; }

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

        internal Vector3 min { get { return center - size / 2; } }
        internal Vector3 max { get { return center + size / 2; } }
    }
}
