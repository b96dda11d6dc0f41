// Stand-in for the Unity player's frame hooks that other stand-ins use (tick, posted callbacks, world reset).
using System;

namespace Host
{
    public static class Frames
    {
        /// <summary>Raised once per frame after all Updates, with the frame's game deltaTime.</summary>
        public static event Action<float> Tick;

        /// <summary>Raised when the player resets the world.</summary>
        public static event Action Reset;

        /// <summary>Runs the action on the main loop at the start of a later frame, after delaySeconds of game time.</summary>
        public static void Post(Action action, float delaySeconds = 0f) { UnityEngine.Engine.Post(action, delaySeconds); }

        internal static void RaiseTick(float dt) { Raise(Tick, h => ((Action<float>)h)(dt)); }

        internal static void RaiseReset() { Raise(Reset, h => ((Action)h)()); }

        static void Raise(Delegate d, Action<Delegate> call)
        {
            if (d == null)
                return;
            foreach (Delegate h in d.GetInvocationList())
            {
                try
                {
                    call(h);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e.ToString());
                }
            }
        }
    }
}
