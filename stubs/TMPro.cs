// Stands in for TextMesh Pro (namespace TMPro): TMP_Text and TextMeshPro keep the text and colour the
// game sets; the text shows in the screen dump.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Text : MonoBehaviour, IScreenText
    {
        public string text { get; set; } = "";

        public Color color { get; set; } = Color.white;

        public void SetText(string text)
        {
            this.text = text;
        }

        string IScreenText.ScreenText => text;
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
