// Stands in for the Rewired input plug-in (ReInput, Player, Controller; Rewired.Utils and
// Rewired.Integration.UnityUI are only imported). One player, id 0, whose actions read the device's keys
// and axes through Player.Map (the README prints it). No joystick is attached: the player's one
// controller is the keyboard.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static PlayerHelper players { get; } = new PlayerHelper();

        public static ControllerHelper controllers { get; } = new ControllerHelper();

        public sealed class PlayerHelper
        {
            readonly Player player0 = new Player();

            public Player GetPlayer(int playerId)
            {
                return playerId == 0 ? player0 : null;
            }
        }

        public sealed class ControllerHelper
        {
            public int joystickCount => 0;
        }
    }

    public class Player
    {
        // Action: key for -1, key for +1 (a button's key), device axis (Input.GetAxis) that wins when not 0.
        static readonly Dictionary<string, (KeyCode Minus, KeyCode Plus, string Axis)> Map =
            new Dictionary<string, (KeyCode, KeyCode, string)>
        {
            { "Back", (KeyCode.None, KeyCode.Escape, null) },
            { "Menu", (KeyCode.None, KeyCode.P, null) },
            { "Bomb", (KeyCode.None, KeyCode.B, null) },
            { "Select Menu", (KeyCode.None, KeyCode.Return, null) },
            { "Fire", (KeyCode.None, KeyCode.Space, null) },
            { "Nav Horizontal", (KeyCode.LeftArrow, KeyCode.RightArrow, null) },
            { "Nav Vertical", (KeyCode.DownArrow, KeyCode.UpArrow, null) },
            { "Kb Horizontal", (KeyCode.S, KeyCode.W, null) },
            { "Move Horizontal", (KeyCode.None, KeyCode.None, "Horizontal") },
            { "Move Vertical", (KeyCode.None, KeyCode.None, "Vertical") },
        };

        public ControllerHelper controllers { get; } = new ControllerHelper();

        public float GetAxis(string actionName)
        {
            var a = Action(actionName);
            float axis = a.Axis == null ? 0f : Input.GetAxis(a.Axis);
            if (axis != 0f)
            {
                return axis;
            }
            return (Input.KeyHeld(a.Plus) ? 1f : 0f) - (Input.KeyHeld(a.Minus) ? 1f : 0f);
        }

        public bool GetButton(string actionName)
        {
            return GetAxis(actionName) != 0f;
        }

        /// <summary>
        /// Reads only the action's two keys and ignores its device axis, which GetButton here does
        /// count; Rewired's GetButtonDown reports the first frame that any input of the action
        /// becomes active.
        /// </summary>
        public bool GetButtonDown(string actionName)
        {
            var a = Action(actionName);
            return Input.KeyPressed(a.Plus) || Input.KeyPressed(a.Minus);
        }

        public bool GetButtonUp(string actionName)
        {
            var a = Action(actionName);
            return Input.KeyReleased(a.Plus) || Input.KeyReleased(a.Minus);
        }

        static (KeyCode Minus, KeyCode Plus, string Axis) Action(string name)
        {
            if (!Map.TryGetValue(name, out var a))
            {
                throw new ArgumentException("Rewired: no action named '" + name + "'");
            }
            return a;
        }

        public sealed class ControllerHelper
        {
            public IEnumerable<Controller> Controllers { get; } = new[] { new Controller("Keyboard") };
        }
    }

    public class Controller
    {
        internal Controller(string name)
        {
            hardwareName = name;
            hardwareIdentifier = name;
        }

        public string hardwareName { get; }

        public string hardwareIdentifier { get; }
    }
}

namespace Rewired.Utils
{
    public static class MathTools
    {
    }
}

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule
    {
    }
}
