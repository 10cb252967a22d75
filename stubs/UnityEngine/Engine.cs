// Stand-in for UnityEngine (the Unity engine): the player loop (Engine), Time, coroutines and yield instructions, message dispatch
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;
        public static event Action Resetting;
        public static List<GameObject> Roots { get; } = new List<GameObject>();
        public static int Errors { get; internal set; }
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pending = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static long frame;
        static bool eof;

        public static void Reset()
        {
            for (int k = 0; k < 5 && Roots.Count > 0; k++)
            {
                foreach (var g in Roots.ToArray()) DestroyNow(g);
            }
            Roots.Clear(); behaviours.Clear(); coroutines.Clear(); pending.Clear();
            frame = 0; Time.time = Time.deltaTime = 0; 
            Input.Clear(); Resources.cache.Clear(); PlayerPrefs.data = null;
            Resetting?.Invoke();
        }

        public static void Run(float seconds)
        {
            long end = frame + (long)Math.Ceiling(seconds / FrameTime - 1e-4);
            while (frame < end) Step();
        }

        public static void Step()
        {
            frame++;
            Time.time = (float)(frame * (double)FrameTime); Time.deltaTime = FrameTime;
            Input.Begin();
            behaviours.RemoveAll(b => b.dead);
            foreach (var b in behaviours.ToArray())
            {
                if (!b.dead && !b.started && b.awoken && b.isActiveAndEnabled) { b.started = true; Send(b, "Start"); }
            }
            Each("Update");
            RunCoroutines(false);
            Each("LateUpdate");
            RunCoroutines(true);
            while (pending.Count > 0)
            {
                var o = pending[0]; pending.RemoveAt(0); DestroyNow(o);
            }
            Input.End();
        }

        static void Each(string m)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (!b.dead && b.started && b.isActiveAndEnabled) Send(b, m);
            }
        }

        static void RunCoroutines(bool atEnd)
        {
            eof = atEnd;
            foreach (var c in coroutines.ToArray())
            {
                if (!c.done && !c.owner) c.done = true;
                if (!c.done && Ready(c)) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
            eof = false;
        }

        static bool Ready(Coroutine c)
        {
            if (c.wait is WaitForEndOfFrame) return eof && (c.frame < frame || !c.eof);
            if (eof || c.frame >= frame) return false;
            return c.wait is WaitForSeconds ? Time.time >= c.until - 1e-4f : !(c.wait is Coroutine o) || o.done;
        }

        internal static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                var e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception x) { Debug.LogException(x); c.done = true; return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count > 0) continue;
                    c.done = true;
                    foreach (var x in coroutines.ToArray()) if (!x.done && x.wait == c) Advance(x);
                    return;
                }
                if (e.Current is IEnumerator n) { c.stack.Push(n); continue; }
                c.wait = e.Current; c.frame = frame; c.eof = eof;
                if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
                return;
            }
        }

        internal static void Send(Component c, string m)
        {
            var t = c.GetType();
            if (!methods.TryGetValue((t, m), out var mi))
            {
                for (var b = t; mi == null && b != typeof(Component); b = b.BaseType)
                {
                    mi = b.GetMethod(m, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(t, m)] = mi;
            }
            if (mi == null) return;
            try { mi.Invoke(c, null); }
            catch (TargetInvocationException x) { Debug.LogException(x.InnerException); }
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                if (g.scene && g.activeInHierarchy) g.Deactivate();
                g.transform.Detach();
                g.Kill();
            }
            else if (o is Component c)
            {
                if (c is Transform) return;
                if (c.go.scene && c.awoken && c.go.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) Send(c, "OnDisable");
                if (c.awoken) Send(c, "OnDestroy");
                c.dead = true; c.go.comps.Remove(c);
            }
            else o.dead = true;
        }

        internal static IEnumerable<T> Scene<T>() where T : Component
        {
            var stack = new Stack<Transform>();
            for (int i = Roots.Count - 1; i >= 0; i--) stack.Push(Roots[i].transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                foreach (var c in t.go.comps.ToArray()) if (c is T x) yield return x;
                for (int i = t.kids.Count - 1; i >= 0; i--) stack.Push(t.kids[i]);
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal long frame;
        internal bool done, eof;
    }

    public class ResourceRequest
    {
        public bool isDone => true;
        public Object asset { get; internal set; }
    }
}
