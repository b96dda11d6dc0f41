// Stand-in for the phone that the game runs on: the device's options (its storage folder, network,
// random seed, pacing) and the tagged lines through which the stand-ins of devices and services
// say what they do ([audio], [url], [notify], [play-games], [ad], [store], [server]).
using System;
using System.Collections.Generic;
using System.IO;

namespace Host
{
    public static class Device
    {
        /// <summary>The device's storage: PlayerPrefs, saved games, the server stand-in's file.</summary>
        public static string DataDir = Path.GetFullPath("playerdata");
        /// <summary>No network: sign-in, saved games and ads fail.</summary>
        public static bool Offline = false;
        /// <summary>Game time runs as fast as the machine can.</summary>
        public static bool Fast = false;
        public static int? Seed = null;

        /// <summary>Every tagged line since the last Clear, for a test to read.</summary>
        public static readonly List<string> Lines = new List<string>();
        public static TextWriter Out = Console.Out;

        public static void Print(string tag, string text)
        {
            string line = "[" + tag + "] " + text;
            lock (Lines)
                Lines.Add(line);
            Out.WriteLine(line);
        }

        public static string DataPath(string name)
        {
            Directory.CreateDirectory(DataDir);
            return Path.Combine(DataDir, name);
        }
    }
}
