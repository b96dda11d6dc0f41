// Stand-in for the Unity player loop (frames, fixed steps, posted actions, world reset), for the console player.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static partial class Engine
    {
        internal static void Post(Action action, float delay)
        {
            lock (posted)
                posted.Add(new Posted { action = action, at = now + Math.Max(0f, delay), frame = frameCount });
        }

        // One frame of 1/30 s: posted actions, fixed steps (0.02 s), Start, Update, coroutines, LateUpdate, Tick, destroys.
        internal static void RunFrame()
        {
            frameCount++;
            now = frameCount * (double)FrameTime;
            keysDown.Clear();
            keysDown.UnionWith(nextKeys);
            nextKeys.Clear();
            List<Posted> due;
            lock (posted)
            {
                due = posted.FindAll(p => p.frame < frameCount && p.at <= now + 1e-6);
                posted.RemoveAll(p => due.Contains(p));
            }
            foreach (Posted p in due)
            {
                try
                {
                    p.action();
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }
            RunStarts();
            while (fixedTime + FixedTime <= now + 1e-6)
            {
                fixedTime += FixedTime;
                inFixed = true;
                RunStarts();
                RunLoop(0);
                PhysicsStep();
                ResumeCoroutines(true);
                inFixed = false;
            }
            RunStarts();
            MarkNewColliders();
            RunLoop(1);
            RunInvokes();
            ResumeCoroutines(false);
            Host.Frames.RaiseTick(FrameTime);
            RunDestroys();
            keysDown.Clear();
        }

        static void RunLoop(int index)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.live && mb.started && !mb.destroyed)
                    CallLoop(mb, index);
        }

        // Forgets the whole world without messages; old references compare equal to null.
        internal static void ResetWorld()
        {
            foreach (GameObject g in new List<GameObject>(SceneObjects()))
                Forget(g);
            foreach (MonoBehaviour mb in behaviours)
                Forget(mb.go);
            foreach (GameObject g in Resources.prefabs.Values)
                foreach (Transform t in g.GetComponentsInChildren<Transform>(true))
                    Forget(t.go);
            roots.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            destroys.Clear();
            coroutines.Clear();
            invokes.Clear();
            colliders.Clear();
            contacts.Clear();
            lock (posted)
                posted.Clear();
            keysDown.Clear();
            nextKeys.Clear();
            frameCount = -1;
            now = fixedTime = 0;
            physicsStep = 0;
            inFixed = quitRequested = false;
            Resources.Clear();
            PlayerPrefs.ClearCache();
        }

        static void Forget(GameObject g)
        {
            if (g == null)
                return;
            g.destroyed = true;
            g.hierActive = false;
            foreach (Component c in g.comps)
                c.destroyed = true;
        }
    }
}
