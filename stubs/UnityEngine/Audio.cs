// Stand-in for Unity's AudioSource and ParticleSystem (engine), for the console player: they print what they do.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool muted, playing;

        public bool mute
        {
            get { return muted; }
            set
            {
                if (muted != value)
                    Host.Device.Print("audio", (value ? "mute " : "unmute ") + ClipName(clip));
                muted = value;
            }
        }

        public void Play()
        {
            playing = true;
            Host.Device.Print("audio", "play " + ClipName(clip) + (loop ? " (loop)" : "") + (muted ? " (muted)" : ""));
        }

        public void Stop()
        {
            if (playing)
                Host.Device.Print("audio", "stop " + ClipName(clip));
            playing = false;
        }

        static string ClipName(AudioClip c) { return c == null ? "(none)" : c.name; }
    }

    public sealed class ParticleSystem : Component
    {
        public struct MainModule
        {
            public float startLifetime { get; set; }
        }

        /// <summary>
        /// Each read gives a fresh struct, so setting startLifetime changes nothing, while Unity's
        /// MainModule writes through to the particle system.
        /// </summary>
        public MainModule main { get { return new MainModule(); } }

        public void Play() { }
    }
}
