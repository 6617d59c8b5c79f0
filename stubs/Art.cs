// Stands in for Unity's assets: TextAsset (text from Assets/Resources) and the art placeholders Texture,
// Texture2D, Sprite, AudioClip and Material (blank, named after their Resources path; no pictures or sound).
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        internal Texture2D() { }

        public Texture2D(int width, int height) { name = ""; }
    }

    public class Sprite : Object { }

    public class AudioClip : Object
    {
        public float length { get { return 0; } }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }
}
