// Stand-in for Unity's Resources and its assets (TextAsset, Texture2D, Sprite, AudioClip; engine), for the console player.
// Files come from the Resources folder beside the program; prefabs are registered by the scene set-up.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        // Makes the object an asset: out of the scene, active as a prefab is, and given no messages.
        // Build it inactive, so that its behaviours never wake.
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            prefab.tr.Detach();
            prefab.assetRoot = true;
            prefab.selfActive = true;
            prefabs[path] = prefab;
        }

        internal static void Clear()
        {
            prefabs.Clear();
            cache.Clear();
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        public static Object Load(string path, Type type)
        {
            Object asset = Load(path);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public static Object Load(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject prefab))
                return prefab;
            if (cache.TryGetValue(path, out Object found))
                return found;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            Object asset;
            if (File.Exists(file + ".json"))
                asset = new TextAsset(File.ReadAllText(file + ".json"));
            else if (File.Exists(file + ".png"))
            {
                byte[] head = new byte[24];
                using (FileStream s = File.OpenRead(file + ".png"))
                    s.ReadExactly(head, 0, 24);
                asset = new Texture2D(BigEndian(head, 16), BigEndian(head, 20));
            }
            else if (File.Exists(file + ".wav"))
                asset = new AudioClip();
            else
                return null;
            asset.name = Path.GetFileName(path);
            cache[path] = asset;
            return asset;
        }

        static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
    }

    public sealed class Sprite : Object
    {
        public Rect textureRect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { textureRect = rect, name = texture.name };
        }
    }

    public sealed class AudioClip : Object { }
}
