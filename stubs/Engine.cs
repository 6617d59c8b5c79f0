// Stands in for the Unity player loop: the live objects, their life-cycle messages, coroutines, Invoke and
// Destroy, run frame by frame by Host.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        /// <summary>
        /// Every frame lasts exactly this long; in Unity the frame time follows the real time each
        /// frame takes.
        /// </summary>
        internal const float Step = 1f / 30f;
        // Times are float sums of steps: due within this much counts as due.
        const float Slack = 1e-4f;

        internal sealed class Pending
        {
            internal readonly MonoBehaviour Owner;
            internal readonly string Method;
            internal float At;
            internal readonly float Repeat;

            internal Pending(MonoBehaviour owner, string method, float at, float repeat)
            {
                Owner = owner; Method = method; At = at; Repeat = repeat;
            }
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Pending> Invokes = new List<Pending>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        internal static string PendingScene;
        internal static int FrameCount;

        internal static void Clear()
        {
            // The run before ends as when the player quits: each live script gets OnDestroy.
            foreach (var c in Objects.ToList().SelectMany(g => g.components.ToArray()))
                if (c.awoken) Call(c, "OnDestroy");
            foreach (var go in Objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            Objects.Clear();
            Invokes.Clear();
            coroutines.Clear();
            doomed.Clear();
            PendingScene = null;
            FrameCount = 0;
        }

        // Methods named so on the type or its bases, any visibility; the most derived declaration wins.
        static MethodInfo[] Find(Type type, string name)
        {
            MethodInfo[] found;
            if (methods.TryGetValue((type, name), out found)) return found;
            found = new MethodInfo[0];
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found.Length == 0; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition).ToArray();
            return methods[(type, name)] = found;
        }

        // Calls a message on one component; true when it has such a method.
        internal static bool Call(Component c, string name, object arg = null, bool withArg = false)
        {
            if (!(c is MonoBehaviour) || c.destroyed) return false;
            var all = Find(c.GetType(), name);
            if (all.Length == 0) return false;
            var m = all.FirstOrDefault(x => x.GetParameters().Length == (withArg ? 1 : 0)) ?? all[0];
            var ps = m.GetParameters();
            try
            {
                var result = m.Invoke(c, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
                if (result is IEnumerator routine) StartCoroutine((MonoBehaviour)c, routine);
            }
            catch (TargetInvocationException e)
            {
                Report(c.GetType().Name + "." + name + ": " + e.InnerException);
            }
            return true;
        }

        internal static void Report(string error)
        {
            Host.Errors.Add(error);
            Console.Error.WriteLine(error);
        }

        internal static void Send(GameObject go, string name, object arg, bool requireReceiver)
        {
            bool any = false;
            foreach (var c in go.components.ToArray()) any |= Call(c, name, arg, arg != null);
            if (!any && requireReceiver) Report("SendMessage " + name + " has no receiver!");
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                foreach (var g in Tree(child.gameObject)) yield return g;
        }

        // Puts built trees (a scene's all at once, as Unity has them all before the first Awake) into the running world
        // and wakes what is active.
        internal static void Bring(params GameObject[] roots)
        {
            var tree = roots.SelectMany(Tree).ToList();
            foreach (var go in tree) { go.live = true; Objects.Add(go); }
            foreach (var go in tree)
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToArray())
                        if (go.activeInHierarchy && !c.awoken) Wake(c);
        }

        internal static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (c.destroyed || !c.gameObject.activeInHierarchy || (c is Behaviour b && !b.enabled)) return;
            Call(c, "OnEnable");
            c.Enabled();
        }

        // The object's active state in the hierarchy changed; its children that are active themselves follow.
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (var c in go.components.ToArray())
            {
                if (nowActive) Wake(c);
                else if (c.awoken && (!(c is Behaviour b) || b.enabled))
                {
                    Call(c, "OnDisable");
                    coroutines.ForEach(co => co.done |= ReferenceEquals(co.owner, c));
                }
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
        }

        internal static void EnabledChanged(Behaviour b, bool on)
        {
            if (on) Wake(b);
            else Call(b, "OnDisable");
        }

        internal static void ScheduleDestroy(Object o, float at) { doomed.Add(new KeyValuePair<Object, float>(o, at)); }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is Transform t) o = t.gameObject;
            if (o is GameObject go)
            {
                var tree = Tree(go).ToList();
                foreach (var g in tree)
                    foreach (var c in g.components.ToArray())
                        if (c.awoken && g.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) Call(c, "OnDisable");
                foreach (var g in tree)
                    foreach (var c in g.components.ToArray())
                        if (c.awoken) Call(c, "OnDestroy");
                tree.ForEach(g => g.destroyed = true);
                go.transform.SetParentLocal(null);
                foreach (var g in tree)
                {
                    g.components.ForEach(Forget);
                    Objects.Remove(g);
                }
            }
            else if (o is Component c)
            {
                if (c.awoken && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) Call(c, "OnDisable");
                if (c.awoken) Call(c, "OnDestroy");
                Forget(c);
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            Invokes.RemoveAll(p => ReferenceEquals(p.Owner, c));
            coroutines.ForEach(co => co.done |= ReferenceEquals(co.owner, c));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        // Runs a coroutine to its next wait.
        static void Advance(Coroutine co)
        {
            co.wakeAt = 0;
            co.atEndOfFrame = false;
            co.waitingFor = null;
            co.frame = FrameCount;
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                try
                {
                    if (!top.MoveNext()) { co.stack.Pop(); continue; }
                }
                catch (Exception e)
                {
                    Report(co.owner.GetType().Name + " coroutine: " + e);
                    break;
                }
                var y = top.Current;
                if (y is WaitForSeconds w) co.wakeAt = Time.time + w.seconds;
                else if (y is WaitForEndOfFrame) co.atEndOfFrame = true;
                else if (y is Coroutine other) co.waitingFor = other;
                // A CustomYieldInstruction (WWW) is first asked in the next frame, as in Unity; other routines run on at once.
                else if (y is IEnumerator nested) { co.stack.Push(nested); if (nested is CustomYieldInstruction) return; continue; }
                return;
            }
            co.done = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.atEndOfFrame != endOfFrame) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if ((co.frame == FrameCount && !endOfFrame) || Time.time + Slack < co.wakeAt || (co.waitingFor != null && !co.waitingFor.done)) continue;
                Advance(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        static bool Runs(Component c)
        {
            return !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        static List<MonoBehaviour> Behaviours()
        {
            return Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(Runs).ToList();
        }

        static void Each(List<MonoBehaviour> all, string message)
        {
            foreach (var b in all)
                if (b.started && Runs(b)) Call(b, message);
        }

        internal static void Frame()
        {
            FrameCount++;
            Time.Advance(Step);
            Input.BeginFrame();
            var all = Behaviours();
            foreach (var b in all)
                if (!b.started && Runs(b)) { b.started = true; Call(b, "Start"); }
            // FixedUpdate runs exactly once a frame here, with the frame's own step; Unity runs it
            // zero or more times a frame at its fixed timestep.
            Each(all, "FixedUpdate");
            Physics2D.Step(Time.deltaTime);
            Input.SendMouseEvents();
            Each(all, "Update");
            foreach (var p in Invokes.Where(p => p.At <= Time.time + Slack).ToList())
            {
                if (!Invokes.Contains(p)) continue;
                if (p.Repeat >= 0) p.At += Math.Max(p.Repeat, Step);
                else Invokes.Remove(p);
                if (!p.Owner.destroyed && p.Owner.gameObject.activeInHierarchy) Call(p.Owner, p.Method);
            }
            RunCoroutines(false);
            Each(Behaviours(), "LateUpdate");
            GUI.BeginFrame();
            // OnGUI runs once a frame here; Unity calls it at least twice a frame, for layout and
            // repaint, and again for each input event.
            foreach (var b in Behaviours()) { GUI.Drawing = b.gameObject; Call(b, "OnGUI"); }
            GUI.Drawing = null;
            GUI.EndFrame();
            RunCoroutines(true);
            foreach (var d in doomed.Where(d => d.Value <= Time.time + Slack).ToList())
            {
                doomed.Remove(d);
                DestroyNow(d.Key);
            }
            if (PendingScene != null) LoadScene();
        }

        static void LoadScene()
        {
            var name = PendingScene;
            PendingScene = null;
            foreach (var go in Objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) DestroyNow(go);
            // A load asked for by the old scene's OnDestroy (a singleton's getter finding none) is dropped.
            PendingScene = null;
            var roots = SceneLoader.LoadScene(name);
            Application.loadedLevelName = name;
            Bring(roots.ToArray());
            // Passes 0 as the level for every scene, where Unity passes the loaded scene's build
            // index.
            foreach (var b in Behaviours()) Call(b, "OnLevelWasLoaded", 0, true);
        }

        internal static void Quit()
        {
            foreach (var b in Objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList()) Call(b, "OnApplicationQuit");
        }
    }
}
