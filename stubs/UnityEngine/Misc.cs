// Stand-in for Unity's small engine services (Time, Input, Application, Screen, QualitySettings, Debug, Camera,
// Canvas, CanvasGroup, attributes, SceneManagement), for the console player.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return (float)(Engine.inFixed ? Engine.fixedTime : Engine.now); } }
        public static float deltaTime { get { return Engine.inFixed ? Engine.FixedTime : Engine.FrameTime; } }
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public static class Input
    {
        static KeyCode pressed;
        internal static int pressedFrame = -1;

        public static bool GetKeyDown(KeyCode key) { return key == pressed && pressedFrame == Engine.frameCount; }

        // The player presses a key for the next frame.
        internal static void Press(KeyCode key)
        {
            pressed = key;
            pressedFrame = Engine.frameCount + 1;
        }
    }

    public enum SystemLanguage
    {
        English = 10,
        Japanese = 22,
        Korean = 23,
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public static class Application
    {
        /// <summary>
        /// This stub always reports Android. Unity reports the platform the player is actually
        /// running on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static int targetFrameRate { get; set; }

        public static NetworkReachability internetReachability
        {
            get { return Host.Device.Offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                if (lang.StartsWith("ko"))
                    return SystemLanguage.Korean;
                if (lang.StartsWith("ja"))
                    return SystemLanguage.Japanese;
                return SystemLanguage.English;
            }
        }

        public static void OpenURL(string url) { Host.Device.Print("url", url); }

        // The player ends the run after the current frame.
        public static void Quit() { Engine.quitRequested = true; }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; }
    }

    public static class QualitySettings
    {
        static int level = 3;

        /// <summary>
        /// These are six fixed names. Unity returns the quality levels set up in the project.
        /// SetQualityLevel also ignores its second argument.
        /// </summary>
        public static string[] names { get { return new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" }; } }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
        public static void Break() { }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// FindWithTag's result is used without a check, so a missing MainCamera object throws
        /// here. Unity returns null when no enabled camera has that tag.
        /// </summary>
        public static Camera main { get { return GameObject.FindWithTag("MainCamera").GetComponent<Camera>(); } }

        // Screen and world coordinates are the same on the console.
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public sealed class Canvas : Behaviour { }

    public class MeshRenderer : Component
    {
        public string sortingLayerName { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
