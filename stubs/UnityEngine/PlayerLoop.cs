// Stand-in for the Unity player loop (frames, fixed steps, posted actions, world reset), for the console player.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static partial class Engine
    {
        internal static void Post(Action action, float delay)
        {
            posted.Add(new Posted { action = action, at = now + delay, frame = frameCount });
        }

        // One frame of 1/30 s: posted actions, fixed steps (0.02 s), Start, Update, Invoke, coroutines, Tick, destroys.
        internal static void RunFrame()
        {
            frameCount++;
            // Time moves one fixed frame per call whatever real time passed, whereas Unity
            // measures each frame.
            now = frameCount * (double)FrameTime;
            List<Posted> due = posted.FindAll(p => p.frame < frameCount && p.at <= now + 1e-6);
            posted.RemoveAll(due.Contains);
            foreach (Posted p in due)
            {
                try
                {
                    p.action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            while (fixedTime + FixedTime <= now + 1e-6)
            {
                fixedTime += FixedTime;
                inFixed = true;
                RunStarts();
                RunLoop("FixedUpdate");
                PhysicsStep();
                ResumeCoroutines(true);
                inFixed = false;
            }
            RunStarts();
            MarkNewColliders();
            // No LateUpdate pass follows, unlike Unity's loop, which calls LateUpdate after
            // Update.
            RunLoop("Update");
            RunInvokes();
            ResumeCoroutines(false);
            Host.Frames.RaiseTick(FrameTime);
            RunDestroys();
        }

        static void RunLoop(string name)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.live && mb.started)
                    Call(mb, name);
        }

        // Forgets the whole world without messages; old references compare equal to null.
        internal static void ResetWorld()
        {
            foreach (GameObject g in roots)
                Forget(g);
            foreach (GameObject g in Resources.prefabs.Values)
                Forget(g);
            roots.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            destroys.Clear();
            coroutines.Clear();
            invokes.Clear();
            colliders.Clear();
            contacts.Clear();
            posted.Clear();
            Input.pressedFrame = -1;
            frameCount = -1;
            now = fixedTime = 0;
            physicsStep = 0;
            inFixed = quitRequested = false;
            Resources.Clear();
            PlayerPrefs.ClearCache();
        }

        static void Forget(GameObject g)
        {
            g.destroyed = true;
            g.hierActive = false;
            foreach (Component c in g.comps)
                c.destroyed = true;
            foreach (Transform k in g.tr.kids)
                Forget(k.go);
        }
    }
}
