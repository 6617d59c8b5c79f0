// Stands in for UnityEngine.GUI (immediate-mode GUI drawn in OnGUI), GUIStyle, Event, EventType and Cursor.
// What OnGUI draws shows in the screen dump; a text field takes what the device typed while it has the focus.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUI
    {
        internal static GameObject Drawing;
        internal static Dictionary<GameObject, List<string>> Drawn = new Dictionary<GameObject, List<string>>();
        static Dictionary<GameObject, List<string>> drawing = new Dictionary<GameObject, List<string>>();
        static string nextName = "", focused = "";

        internal static void BeginFrame() { drawing = new Dictionary<GameObject, List<string>>(); }

        internal static void EndFrame() { Drawn = drawing; }

        internal static void Reset()
        {
            Drawn = new Dictionary<GameObject, List<string>>();
            nextName = focused = "";
        }

        static void Draw(string what)
        {
            if (Drawing == null) return;
            List<string> list;
            if (!drawing.TryGetValue(Drawing, out list)) drawing[Drawing] = list = new List<string>();
            list.Add(what);
        }

        public static void DrawTexture(Rect position, Texture image) { Draw("texture " + (image == null ? "none" : image.name)); }

        /// <summary>
        /// Gets focus only through FocusControl; clicking the field does not focus it here, unlike
        /// Unity.
        /// </summary>
        public static string TextField(Rect position, string text, GUIStyle style)
        {
            var name = nextName;
            nextName = "";
            if (name != "" && name == focused && Input.Typed != "")
            {
                text += Input.Typed;
                Input.Typed = "";
            }
            Draw("text field [" + text + "]");
            return text;
        }

        public static void SetNextControlName(string name) { nextName = name; }
        public static string GetNameOfFocusedControl() { return focused; }
        public static void FocusControl(string name) { focused = name; }
    }

    [Serializable]
    public class GUIStyle
    {
        public Vector2 contentOffset { get; set; }
        public int fontSize { get; set; }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8 }

    // The event of this OnGUI pass: a key pressed this frame, else a repaint.
    public class Event
    {
        public EventType type { get; private set; }
        public KeyCode keyCode { get; private set; }

        /// <summary>
        /// Builds a new event on each read, only KeyDown or Repaint; Unity returns the one event
        /// being handled, Layout and mouse events included.
        /// </summary>
        public static Event current
        {
            get
            {
                var k = Input.FirstDown;
                return new Event { type = k == KeyCode.None ? EventType.Repaint : EventType.KeyDown, keyCode = k };
            }
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
