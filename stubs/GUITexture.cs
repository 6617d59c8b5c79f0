// Stands in for UnityEngine.GUITexture: a flat picture on the screen (a record of what it shows).
namespace UnityEngine
{
    public class GUITexture : Behaviour, IScreenText
    {
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset { get; set; }
        public Texture texture { get; set; }

        string IScreenText.ScreenText { get { return texture == null ? null : "texture " + texture.name; } }
    }
}
