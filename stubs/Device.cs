// Stands in for the device the player runs on: the commands of the start (play/) and the tests, one a line,
// and the screen dump (a text picture of what the active objects show).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    // A component whose text shows in the screen dump.
    public interface IScreenText
    {
        string ScreenText { get; }
    }

    public static class Device
    {
        internal static TextWriter Output = Console.Out;

        public static Dictionary<string, Action<string>> Commands { get; } = new Dictionary<string, Action<string>>
        {
            ["wait"] = rest => Host.Run(Number(rest)),
            ["click"] = rest =>
            {
                var target = FindPath(rest);
                if (target == null) throw new ArgumentException("no active object " + rest);
                Input.Click(target);
                Host.Frame();
                Host.Frame();
            },
            ["mousedrag"] = rest =>
            {
                var parts = rest.Split(' ');
                var target = FindPath(parts[0]);
                if (target == null) throw new ArgumentException("no active object " + parts[0]);
                Input.Drag(target, Number(parts[1]), Number(parts[2]), 10);
                while (Input.Pressing) Host.Frame();
            },
            ["pass"] = rest =>
            {
                var end = DateTime.UtcNow.AddSeconds(Number(rest));
                while (DateTime.UtcNow < end) { Host.Frame(); System.Threading.Thread.Sleep(10); }
            },
            ["key"] = rest => { Input.Press(Key(rest), 1); Host.Frame(); },
            ["hold"] = rest =>
            {
                var parts = rest.Split(' ');
                var seconds = Number(parts.Last());
                Input.Press(Key(parts[0]), Math.Max(1, (int)Math.Ceiling(seconds / Engine.Step - 1e-3)));
                Host.Run(seconds);
            },
            ["axis"] = rest =>
            {
                var parts = rest.Split(' ');
                Input.Axes[parts[0]] = Number(parts.Last());
            },
            ["type"] = rest => { Input.Typed += rest; Host.Frame(); },
            ["screen"] = rest => Output.WriteLine(Screen()),
            ["quit"] = rest => Application.Quit(),
        };

        static float Number(string s) { return float.Parse(s.Trim(), CultureInfo.InvariantCulture); }

        static KeyCode Key(string s) { return (KeyCode)Enum.Parse(typeof(KeyCode), s.Trim(), true); }

        public static void Execute(string line)
        {
            // "#" starts a comment, at the start of a line or after a command.
            line = line.Split('#')[0].Trim();
            if (line == "") return;
            var space = line.IndexOf(' ');
            var word = space < 0 ? line : line.Substring(0, space);
            Action<string> command;
            if (!Commands.TryGetValue(word, out command)) throw new ArgumentException("unknown command " + word);
            command(space < 0 ? "" : line.Substring(space + 1).Trim());
        }

        public static void Run(TextReader input, TextWriter output)
        {
            Output = output;
            try
            {
                string line;
                while (!Application.quit && (line = input.ReadLine()) != null)
                {
                    try { Execute(line); }
                    catch (Exception e) when (e is ArgumentException || e is FormatException || e is IOException)
                    {
                        output.WriteLine("error: " + e.Message);
                    }
                }
                output.WriteLine(Screen());
            }
            finally
            {
                Output = Console.Out;
            }
        }

        static string PathOf(Transform t) { return t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name; }

        // A path of names from a root object ("Root/Child/Grandchild"), among active objects: of same-named
        // objects on the way (copies of one prefab), the first whose path leads to an active object.
        public static GameObject FindPath(string path)
        {
            var parts = path.Split('/');
            var found = Engine.Objects.Where(g => g.transform.parent == null && g.name == parts[0]).Select(g => g.transform);
            foreach (var part in parts.Skip(1))
                found = found.SelectMany(t => t.Cast<Transform>().Where(c => c.gameObject.name == part));
            return found.FirstOrDefault(t => t.gameObject.activeInHierarchy)?.gameObject;
        }

        public static string Screen()
        {
            var s = new StringBuilder();
            s.AppendFormat(CultureInfo.InvariantCulture, "screen: {0} at {1:F2} s\n", Application.loadedLevelName, Time.time);
            foreach (var go in Engine.Objects.Where(g => g.activeInHierarchy).ToList())
            {
                // A text mesh draws through its object's renderer: it shows while that is on.
                var shown = go.components.OfType<IScreenText>().Where(c => (!(c is Behaviour b) || b.enabled) && (c is Renderer || go.GetComponent<Renderer>()?.enabled != false))
                    .Select(c => c.ScreenText).Where(t => !string.IsNullOrEmpty(t)).ToList();
                List<string> drawn;
                if (GUI.Drawn.TryGetValue(go, out drawn)) shown.AddRange(drawn);
                var p = go.transform.position;
                foreach (var text in shown)
                    s.AppendFormat(CultureInfo.InvariantCulture, "{0} ({1:F2}, {2:F2}): {3}\n", PathOf(go.transform), p.x, p.y, text);
            }
            foreach (var extra in Host.ScreenExtras)
                foreach (var line in extra()) s.Append(line).Append('\n');
            return s.ToString().TrimEnd('\n');
        }
    }
}
