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

        internal static void RaiseTick(float dt) { Tick?.Invoke(dt); }

        internal static void RaiseReset() { Reset?.Invoke(); }
    }
}
