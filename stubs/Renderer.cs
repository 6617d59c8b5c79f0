// Stands in for UnityEngine.Renderer, SpriteRenderer and TextMesh: what an object shows, as records; the screen
// dump lists a sprite's name and a text mesh's text.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material own;

        public bool enabled { get; set; } = true;

        public Material material
        {
            get { return own ?? (own = new Material { name = name }); }
            set { own = value; }
        }

        // One world unit a side at scale 1.
        public Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)));
            }
        }

        /// <summary>
        /// Only tests the rectangle that Camera.main's orthographic view covers, and is true when
        /// there is no main camera; Unity's isVisible instead tells whether any camera renders the
        /// object.
        /// </summary>
        public bool isVisible
        {
            get
            {
                var cam = Camera.main;
                if (!enabled || !gameObject.activeInHierarchy) return false;
                if (cam == null) return true;
                var b = bounds;
                var c = cam.transform.position;
                float h = cam.orthographicSize, w = h * cam.aspect;
                return b.max.x >= c.x - w && b.min.x <= c.x + w && b.max.y >= c.y - h && b.min.y <= c.y + h;
            }
        }
    }

    public class SpriteRenderer : Renderer, IScreenText
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipY { get; set; }

        string IScreenText.ScreenText { get { return enabled && sprite != null ? sprite.name : null; } }
    }

    public class TextMesh : Component, IScreenText
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;

        string IScreenText.ScreenText { get { return text; } }
    }
}
