// Stand-in for the game engine: the frame loop and game time.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        public static float time => (float)now;
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    // Runs frames on simulated game time: a frame costs no waiting.
    public static class EngineLoop
    {
        internal class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double time;
            internal float rate;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static List<Object> toDestroy = new List<Object>();

        // Called each frame after coroutines and invokes: queued network handlers run here.
        public static event Action NetworkPoll;
        // Called by Reset: queued network messages are dropped here.
        public static event Action OnReset;

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.now += deltaTime;
            Time.frameCount++;
            while (toStart.Count > 0)
            {
                MonoBehaviour m = toStart[0];
                toStart.RemoveAt(0);
                if (m.live && !m.started)
                {
                    m.started = true;
                    m.Send("Start");
                }
            }
            foreach (MonoBehaviour m in behaviours.ToArray())
                if (m.live && m.started && !m.destroyed) m.Send("Update");
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.Ready) c.Step();
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.time > Time.now + 1e-5 || !invokes.Contains(i)) continue;
                if (i.rate > 0) i.time += i.rate;
                else invokes.Remove(i);
                Call(() => MonoBehaviour.Method(i.owner.GetType(), i.method).Invoke(i.owner, null));
            }
            Call(() => NetworkPoll?.Invoke());
            while (toDestroy.Count > 0)
            {
                Object o = toDestroy[0];
                toDestroy.RemoveAt(0);
                Object.DestroyImmediate(o);
            }
            Input.ClearFrame();
        }

        // As in the engine, an exception in a script is logged and the frame goes on.
        internal static void Call(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); }
        }

        public static void Run(float seconds, float step = 0.05f)
        {
            double end = Time.now + seconds;
            while (Time.now < end - 1e-6) Frame((float)Math.Min(step, end - Time.now));
        }

        // Destroys every object at once and clears all queues and the game time.
        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray()) g.Kill(true);
            objects.Clear(); behaviours.Clear(); toStart.Clear(); coroutines.Clear(); invokes.Clear(); toDestroy.Clear();
            Time.now = 0; Time.deltaTime = 0; Time.frameCount = 0;
            OnReset?.Invoke();
            Input.ClearFrame();
        }
    }
}
