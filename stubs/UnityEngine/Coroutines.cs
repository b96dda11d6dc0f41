// Stand-in for Unity's coroutines and Invoke (Coroutine, yield instructions; engine), for the console player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    internal static partial class Engine
    {
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> invokes = new List<InvokeCall>();

        class InvokeCall
        {
            public MonoBehaviour mb;
            public string name;
            public double at;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
        {
            if (!mb.go.hierActive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = mb, name = name };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs the coroutine until it waits for something or ends.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return;
                }
                if (c.done)
                    return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                        c.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = y;
                c.frame = frameCount;
                if (y is WaitForSeconds w)
                    c.until = Time.time + w.seconds;
                return;
            }
        }

        // Resumes the coroutines whose wait is over; fixedStep tells which phase is running.
        static void ResumeCoroutines(bool fixedStep)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                    continue;
                if (c.owner.destroyed || c.owner.dying)
                {
                    c.done = true;
                    continue;
                }
                bool ready;
                // Any other yielded value, a Coroutine included, resumes the routine on a later
                // frame, while Unity waits until a yielded Coroutine has finished.
                if (c.wait is WaitForFixedUpdate)
                    ready = fixedStep;
                else if (fixedStep)
                    ready = false;
                else if (c.wait is WaitForSeconds)
                    ready = c.frame < frameCount && now + 1e-6 >= c.until;
                else
                    ready = c.frame < frameCount;
                if (ready)
                    Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)mb && !c.done && match(c))
                    c.done = true;
        }

        internal static void Invoke(MonoBehaviour mb, string name, float time)
        {
            invokes.Add(new InvokeCall { mb = mb, name = name, at = now + time });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            invokes.RemoveAll(i => i.mb == (object)mb && (name == null || i.name == name));
        }

        // Invoke calls fire by name even on inactive objects, as in Unity; those due together, in the order they were made.
        static void RunInvokes()
        {
            foreach (InvokeCall i in invokes.Where(i => i.at <= now + 1e-6).OrderBy(i => i.at).ToList())
                if (invokes.Remove(i))
                    Call(i.mb, i.name);
        }
    }
}
