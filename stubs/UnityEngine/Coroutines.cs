// Stand-in for Unity's coroutines and Invoke (Coroutine, yield instructions; engine), for the console player.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string name;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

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
        static long invokeSeq;

        class InvokeCall
        {
            public MonoBehaviour mb;
            public string name;
            public double at;
            public long seq;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
        {
            if (routine == null)
                return null;
            if (!mb.go.hierActive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = mb, name = name, root = routine };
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
                    LogException(e);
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
                if (c.wait is WaitForFixedUpdate)
                    ready = fixedStep;
                else if (fixedStep)
                    ready = false;
                else if (c.wait is Coroutine other)
                    ready = other.done;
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
            invokes.Add(new InvokeCall { mb = mb, name = name, at = now + Math.Max(0f, time), seq = invokeSeq++ });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            invokes.RemoveAll(i => i.mb == (object)mb && (name == null || i.name == name));
        }

        internal static bool IsInvoking(MonoBehaviour mb, string name)
        {
            return invokes.Exists(i => i.mb == (object)mb && i.name == name);
        }

        // Invoke calls fire by name even on inactive objects, as in Unity.
        static void RunInvokes()
        {
            List<InvokeCall> due = invokes.FindAll(i => i.at <= now + 1e-6);
            due.Sort((a, b) => a.at != b.at ? a.at.CompareTo(b.at) : a.seq.CompareTo(b.seq));
            foreach (InvokeCall i in due)
            {
                if (!invokes.Remove(i) || i.mb.destroyed || i.mb.dying)
                    continue;
                Call(i.mb, i.name);
            }
        }
    }
}
