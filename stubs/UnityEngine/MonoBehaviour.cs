// Stand-in for the game engine: scripts, their messages, coroutines and invokes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int wakeFrame;
        internal double wakeTime;
        internal Coroutine waitFor;
        internal List<Coroutine> waiters = new List<Coroutine>();

        internal bool Ready => waitFor == null && Time.frameCount >= wakeFrame && Time.now + 1e-5 >= wakeTime;

        // Runs to the next yield and notes what it waits for.
        internal void Step()
        {
            bool more = false;
            EngineLoop.Call(() => more = routine.MoveNext());
            if (done) return;
            if (!more) { Stop(); return; }
            object y = routine.Current;
            // Any other yielded value resumes on the next frame here; the engine would, for
            // example, keep a custom yield instruction waiting while its keepWaiting is true.
            waitFor = null; wakeFrame = Time.frameCount + 1; wakeTime = 0;
            if (y is WaitForSeconds w) wakeTime = Time.now + w.seconds;
            else if (y is Coroutine c) waitFor = c;
            else if (y is IEnumerator e) waitFor = owner.StartCoroutine(e);
            if (waitFor != null)
            {
                if (waitFor.done) { waitFor = null; Step(); }
                else waitFor.waiters.Add(this);
            }
        }

        internal void Stop()
        {
            if (done) return;
            done = true;
            EngineLoop.coroutines.Remove(this);
            owner.coroutines.Remove(this);
            foreach (Coroutine c in waiters.ToArray())
                if (!c.done && c.waitFor == this) { c.waitFor = null; c.Step(); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // The most derived declaration of a parameterless method of that name, of any access.
        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        internal void Send(string message) => EngineLoop.Call(() => Method(GetType(), message)?.Invoke(this, null));

        // Awake on first being active in the hierarchy; live (Start, Update) while active.
        internal void Refresh()
        {
            if (destroyed) return;
            bool active = go.activeInHierarchy;
            if (active && !awoken)
            {
                awoken = true;
                Send("Awake");
                if (destroyed) return;
                active = go.activeInHierarchy;
            }
            if (active && !live && !started) EngineLoop.toStart.Add(this);
            live = active;
            if (!active) StopAllCoroutines();
        }

        internal override void Kill()
        {
            if (destroyed) return;
            live = false;
            StopAllCoroutines();
            CancelInvoke();
            EngineLoop.behaviours.Remove(this);
            base.Kill();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, routine = routine };
            coroutines.Add(c);
            EngineLoop.coroutines.Add(c);
            c.Step();
            return c;
        }

        /// <summary>
        /// Coroutines can only be stopped all at once here; the engine also offers StopCoroutine
        /// for a single one.
        /// </summary>
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) c.Stop();
        }

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineLoop.invokes.Add(new EngineLoop.Invocation { owner = this, method = methodName, time = Time.now + time, rate = repeatRate });
        }

        public void CancelInvoke() => EngineLoop.invokes.RemoveAll(i => i.owner == (object)this);
    }
}
