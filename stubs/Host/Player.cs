// Stand-in for the Unity player on a phone: loads the scene, runs the frame loop, takes typed commands for a
// person's input (tap, hold, swipe, back, pause...) and prints the screen's texts.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public class Player
    {
        public bool Quit { get; private set; }

        public static int Main(string[] args, Action setupScene)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                    Device.DataDir = Path.GetFullPath(args[++i]);
                else if (args[i] == "--seed" && i + 1 < args.Length && int.TryParse(args[i + 1], out int seed))
                {
                    Device.Seed = seed;
                    i++;
                }
                else if (args[i] == "--fast")
                    Device.Fast = true;
                else if (args[i] == "--offline")
                    Device.Offline = true;
                else
                {
                    Console.Error.WriteLine("usage: Game [--data DIR] [--seed N] [--fast] [--offline]");
                    return 2;
                }
            }
            Player player = new Player();
            player.Load(setupScene);
            string line;
            while (!player.Quit && (line = Console.In.ReadLine()) != null)
                player.Command(line);
            if (!player.Quit)
                player.Leave();
            return 0;
        }

        // A clean world each time: the previous one is forgotten, time is 0, PlayerPrefs are read again.
        public void Load(Action setupScene)
        {
            GameServer.Stop();
            Engine.ResetWorld();
            UnityEngine.Random.InitState(Device.Seed ?? Environment.TickCount);
            lock (Device.Lines)
                Device.Lines.Clear();
            Frames.RaiseReset();
            GameServer.Start();
            setupScene();
            Engine.RunFrame();
            CheckQuit();
        }

        public string Command(string line)
        {
            StringWriter captured = new StringWriter();
            TextWriter previous = Device.Out;
            Device.Out = new Tee(previous, captured);
            try
            {
                Run(line.Trim());
            }
            finally
            {
                Device.Out = previous;
            }
            return captured.ToString().TrimEnd('\r', '\n');
        }

        static void Say(string text) { Device.Out.WriteLine(text); }

        void Run(string line)
        {
            if (line.Length == 0)
                return;
            int space = line.IndexOf(' ');
            string cmd = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            if (Quit)
            {
                Say("refused: the game has quit");
                return;
            }
            int last = rest.LastIndexOf(' ');
            string name = last < 0 ? "" : rest.Substring(0, last).Trim();
            string number = last < 0 ? rest : rest.Substring(last + 1);
            bool hasNumber = float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out float value);
            switch (cmd)
            {
                case "wait":
                    if (!hasNumber || value < 0f || rest.Contains(" "))
                        Say("usage: wait SECONDS");
                    else
                        RunFrames((int)Math.Round(value / Engine.FrameTime));
                    break;
                case "tap":
                    if (rest.Length == 0)
                        Say("usage: tap NAME");
                    else
                        Pointer(rest, 0, 0f, true);
                    break;
                case "hold":
                    if (!hasNumber || name.Length == 0 || value < 0f)
                        Say("usage: hold NAME SECONDS");
                    else
                        Pointer(name, (int)Math.Round(value / Engine.FrameTime), 0f, true);
                    break;
                case "swipe":
                    if (!hasNumber || name.Length == 0)
                        Say("usage: swipe NAME DX");
                    else
                        Pointer(name, 0, value, false);
                    break;
                case "back":
                    Input.Press(KeyCode.Escape);
                    RunFrames(1);
                    break;
                // Only sends OnApplicationPause(true); frames still run on a later wait or tap,
                // while a paused Unity app runs no frames until it resumes.
                case "pause":
                    Engine.SendToAll("OnApplicationPause", true);
                    break;
                case "resume":
                    Engine.SendToAll("OnApplicationPause", false);
                    RunFrames(1);
                    break;
                case "show":
                    Show();
                    break;
                case "quit":
                    Leave();
                    break;
                default:
                    Say("unknown command: " + cmd + " (wait S | tap NAME | hold NAME S | swipe NAME DX | back | pause | resume | show | quit)");
                    break;
            }
        }

        void RunFrames(int count)
        {
            Stopwatch clock = Stopwatch.StartNew();
            for (int i = 0; i < count && !Quit; i++)
            {
                Engine.RunFrame();
                CheckQuit();
                if (!Device.Fast)
                {
                    double ahead = (i + 1) * (double)Engine.FrameTime * 1000.0 - clock.Elapsed.TotalMilliseconds;
                    if (ahead >= 1.0)
                        Thread.Sleep((int)ahead);
                }
            }
        }

        void CheckQuit()
        {
            if (Engine.quitRequested)
                EndRun();
        }

        // A person leaving the app: the phone pauses it before it ends.
        void Leave()
        {
            Engine.SendToAll("OnApplicationPause", true);
            EndRun();
        }

        void EndRun()
        {
            Quit = true;
            Engine.SendToAll("OnApplicationQuit");
            GameServer.Stop();
        }

        // ---- pointer ----

        void Pointer(string name, int holdFrames, float dx, bool click)
        {
            // The target is chosen by name, not by a raycast at a position, so an object drawn
            // over it does not take the tap as it would in Unity.
            GameObject target = Resolve(name, out string why);
            if (target != null)
                why = Blocked(target);
            GameObject press = null;
            if (why == null)
            {
                press = Handler<IPointerDownHandler>(target) ?? Handler<IPointerClickHandler>(target);
                if (press == null)
                    why = "nothing on it takes a tap";
            }
            if (why != null)
            {
                Say("refused: " + name + ": " + why);
                return;
            }
            Vector2 position = target.transform.position;
            PointerEventData data = new PointerEventData(null) { position = position };
            Send<IPointerDownHandler>(press, h => h.OnPointerDown(data));
            RunFrames(holdFrames);
            // A swipe only moves the release point; no drag events are sent, while Unity's
            // EventSystem sends them to drag handlers once a finger moves past its drag threshold.
            data.position = position + new Vector2(dx, 0f);
            Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            // Released over the same object and still hit (not hidden or covered by a popup): a click, as in Unity.
            if (click && !target.destroyed && Blocked(target) == null && Handler<IPointerClickHandler>(target) == press)
                Send<IPointerClickHandler>(press, h => h.OnPointerClick(data));
            // A lifted finger leaves the object, as a touch does in Unity.
            Send<IPointerExitHandler>(press, h => h.OnPointerExit(data));
            RunFrames(1);
        }

        static GameObject Resolve(string name, out string why)
        {
            List<GameObject> found = new List<GameObject>(), active = new List<GameObject>();
            foreach (GameObject g in Engine.SceneObjects())
                if (Engine.PathMatches(g, name))
                {
                    found.Add(g);
                    if (g.activeInHierarchy)
                        active.Add(g);
                }
            why = null;
            if (found.Count == 0)
                why = "no such object";
            else if (active.Count == 0)
                why = "inactive";
            else if (active.Count > 1)
                why = "ambiguous, " + active.Count + " active objects: " + string.Join(", ", active.ConvertAll(Engine.PathOf));
            return why == null ? active[0] : null;
        }

        // Why a finger can't reach the object now, or null.
        static string Blocked(GameObject g)
        {
            if (!g.activeInHierarchy)
                return "inactive";
            // Every enabled group up to the root counts here; Unity's raycast stops walking up at
            // a group with ignoreParentGroups set.
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts)
                    return "under a CanvasGroup that blocks no raycasts (" + Engine.PathOf(t.gameObject) + ")";
            }
            // A non-interactable Selectable refuses the whole tap here; in Unity the event still
            // reaches the object's handlers and the Selectable itself ignores it.
            foreach (Selectable s in g.GetComponents<Selectable>())
                if (!s.IsInteractable())
                    return "not interactable";
            return null;
        }

        static GameObject Handler<T>(GameObject g) where T : class
        {
            for (Transform t = g.transform; t != null; t = t.parent)
                foreach (Component c in t.gameObject.GetComponents<Component>())
                    if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled))
                        return t.gameObject;
            return null;
        }

        static void Send<T>(GameObject g, Action<T> call) where T : class
        {
            if (g.destroyed)
                return;
            foreach (Component c in g.GetComponents<Component>())
            {
                if (!(c is T h) || (c is Behaviour b && !b.isActiveAndEnabled))
                    continue;
                try
                {
                    call(h);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        // ---- show ----

        void Show()
        {
            foreach (GameObject g in Engine.SceneObjects())
            {
                if (!g.activeInHierarchy)
                    continue;
                string path = Engine.PathOf(g), button = null, picture = null;
                bool said = false;
                foreach (Component c in g.GetComponents<Component>())
                {
                    // A disabled control is still seen, but refuses a tap.
                    if (c is Selectable control)
                        button = control.IsInteractable() ? "[button]" : "[button, not interactable]";
                    if (c is Behaviour b && !b.enabled)
                        continue;
                    string line = null;
                    if (c is Text text)
                        line = (text.text ?? "").Replace("\r", "").Replace("\n", "\\n");
                    else if (c is Toggle toggle)
                        line = "isOn=" + toggle.isOn;
                    else if (c is Slider slider)
                        line = "value=" + Number(slider.value);
                    else if (c is Scrollbar bar)
                        line = "value=" + Number(bar.value) + " size=" + Number(bar.size);
                    else if (c is Image image)
                        picture = image.sprite == null ? "[image]" : "[image: " + image.sprite.name + "]";
                    else if (c is IPointerClickHandler || c is IPointerDownHandler)
                        button = button ?? "[button]";
                    if (line != null)
                    {
                        Say(path + ": " + line);
                        said = true;
                    }
                }
                // An object with no text or value of its own: a control a person can tap, or a picture.
                if (!said && (button ?? picture) != null)
                    Say(path + ": " + (button ?? picture));
            }
        }

        static string Number(float v) { return v.ToString("0.###", CultureInfo.InvariantCulture); }

        sealed class Tee : TextWriter
        {
            readonly TextWriter a, b;

            public Tee(TextWriter a, TextWriter b)
            {
                this.a = a;
                this.b = b;
            }

            public override Encoding Encoding { get { return a.Encoding; } }
            public override void Write(char value) { a.Write(value); b.Write(value); }
            public override void Write(string value) { a.Write(value); b.Write(value); }
            public override void WriteLine(string value) { a.WriteLine(value); b.WriteLine(value); }
        }
    }
}
