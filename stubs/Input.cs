// Stands in for UnityEngine.Input: the device's keys, mouse, touches and axes, set by the host (Device) for the
// next frame; a click also sends OnMouseDown, OnMouseUp and OnMouseUpAsButton to the clicked object.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> nextDown = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> holdFrames = new Dictionary<KeyCode, int>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        static GameObject clickTarget;
        static int clickStage, dragFrames;
        static Vector3 dragStep;
        static bool mouseHeld, mouseUp;
        static Touch[] current = new Touch[0];
        internal static string Typed = "";
        internal static KeyCode FirstDown;

        /// <summary>
        /// Always true here, on any machine; Unity reports whether the device has touch input.
        /// </summary>
        public static bool touchSupported { get { return true; } }
        public static bool compensateSensors { get; set; } = true;
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return current.Length; } }
        public static Touch[] touches { get { return current.ToArray(); } }

        public static Touch GetTouch(int index) { return current[index]; }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        /// <summary>
        /// Only button 0 is ever held or released here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        /// <summary>
        /// An axis name that was never set gives 0 here; Unity throws when the axis is not set up
        /// in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float v;
            return Axes.TryGetValue(axisName, out v) ? v : 0;
        }

        internal static bool KeyHeld(KeyCode k) { return held.Contains(k); }
        internal static bool KeyPressed(KeyCode k) { return down.Contains(k); }
        internal static bool KeyReleased(KeyCode k) { return released.Contains(k); }

        // A key pressed in the next frame and held for that many frames.
        internal static void Press(KeyCode k, int frames)
        {
            nextDown.Add(k);
            holdFrames[k] = frames;
        }

        internal static void Click(GameObject target)
        {
            clickTarget = target;
            clickStage = 1;
            var cam = Camera.main;
            var p = cam != null ? cam.WorldToScreenPoint(target.transform.position) : new Vector3(Screen.width / 2f, Screen.height / 2f);
            mousePosition = new Vector3(p.x, p.y, 0);
            dragFrames = 0;
            dragStep = Vector3.zero;
        }

        // A press on the target, the mouse moved by (dx, dy) screen pixels over that many frames, then let go.
        internal static void Drag(GameObject target, float dx, float dy, int frames)
        {
            Click(target);
            dragFrames = frames;
            dragStep = new Vector3(dx / frames, dy / frames, 0);
        }

        internal static bool Pressing { get { return clickStage != 0; } }

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(nextDown);
            nextDown.Clear();
            FirstDown = down.FirstOrDefault();
            released.Clear();
            released.UnionWith(held);
            held.Clear();
            foreach (var k in holdFrames.Keys.ToList())
            {
                held.Add(k);
                if (--holdFrames[k] <= 0) holdFrames.Remove(k);
            }
            released.ExceptWith(held);
            if (clickStage == 3) mousePosition += dragStep;
            mouseUp = clickStage == 2;
            mouseHeld = clickStage == 1 || clickStage == 3;
            current = clickStage == 0 ? new Touch[0] : new[] { new Touch { position = mousePosition,
                phase = clickStage == 1 ? TouchPhase.Began : clickStage == 3 ? TouchPhase.Moved : TouchPhase.Ended } };
        }

        internal static void SendMouseEvents()
        {
            if (clickStage == 0) return;
            var target = clickTarget;
            if (clickStage == 1)
            {
                clickStage = dragFrames > 0 ? 3 : 2;
                if (target) Engine.Send(target, "OnMouseDown", null, false);
                return;
            }
            if (clickStage == 3)
            {
                if (--dragFrames <= 0) clickStage = 2;
                if (target) Engine.Send(target, "OnMouseDrag", null, false);
                return;
            }
            clickStage = 0;
            clickTarget = null;
            if (!target) return;
            Engine.Send(target, "OnMouseUp", null, false);
            if (dragStep == Vector3.zero) Engine.Send(target, "OnMouseUpAsButton", null, false);
        }

        internal static void Reset()
        {
            nextDown.Clear(); holdFrames.Clear(); down.Clear(); held.Clear(); released.Clear(); Axes.Clear();
            clickTarget = null; clickStage = dragFrames = 0; dragStep = Vector3.zero; mouseHeld = mouseUp = false;
            current = new Touch[0];
            mousePosition = Vector3.zero;
            Typed = "";
            FirstDown = KeyCode.None;
        }
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl,
        Mouse0 = 323, Mouse1, Mouse2,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3
    }
}
