// Stands in for the FingerGestures plug-in: DragGesture, TapGesture and SwipeGesture, the arguments of
// the OnDrag, OnTap and OnSwipe messages that its recognizers send, and FingerGestures.SwipeDirection.
// There are no recognizers: the device makes the gesture with `drag PATH DX DY`, `tap PATH` or
// `swipe PATH left|right|up|down`, PATH being the object under the finger (a tap's Selection). As a
// recognizer sends its message to its target object and to the selection, the message reaches every
// script on an active object that has a handler for it (a method of that name taking that gesture).
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

public class DragGesture
{
    public Vector2 DeltaMove { get; internal set; }
}

public class TapGesture
{
    public GameObject Selection { get; internal set; }
}

public class SwipeGesture
{
    public FingerGestures.SwipeDirection Direction { get; internal set; }
}

public static class FingerGestures
{
    public enum SwipeDirection
    {
        Right,
        Left,
        Up,
        Down
    }

    [ModuleInitializer]
    internal static void Init()
    {
        Device.Commands["drag"] = line =>
        {
            string[] p = Split(line, 2);
            Find(p[0]);
            Send("OnDrag", new DragGesture { DeltaMove = new Vector2(Number(p[1]), Number(p[2])) });
        };
        Device.Commands["tap"] = line => Send("OnTap", new TapGesture { Selection = Find(line) });
        Device.Commands["swipe"] = line =>
        {
            string[] p = Split(line, 1);
            Find(p[0]);
            if (!Enum.TryParse(p[1], true, out SwipeDirection direction) || !Enum.IsDefined(direction))
            {
                throw new ArgumentException("swipe: no direction '" + p[1] + "' (left, right, up, down)");
            }
            Send("OnSwipe", new SwipeGesture { Direction = direction });
        };
    }

    // PATH and the last n words.
    static string[] Split(string line, int n)
    {
        string[] p = new string[n + 1];
        p[0] = line.Trim();
        for (int i = n; i > 0; i--)
        {
            int space = p[0].LastIndexOf(' ');
            if (space < 0)
            {
                throw new ArgumentException("expected PATH and " + n + " more words: '" + line + "'");
            }
            p[i] = p[0].Substring(space + 1);
            p[0] = p[0].Substring(0, space).TrimEnd();
        }
        return p;
    }

    static float Number(string s)
    {
        return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    static GameObject Find(string path)
    {
        return Device.FindPath(path) ?? throw new ArgumentException("no active object at '" + path + "'");
    }

    // Delivered at once, then a frame runs, as for the other input commands.
    static void Send(string message, object gesture)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour>())
        {
            for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo handler = t.GetMethod(message, flags, null, new[] { gesture.GetType() }, null);
                if (handler != null)
                {
                    try
                    {
                        handler.Invoke(script, new[] { gesture });
                    }
                    catch (TargetInvocationException e)
                    {
                        Engine.Report(t.Name + "." + message + ": " + e.InnerException);
                    }
                    break;
                }
            }
        }
        Host.Frame();
    }
}
