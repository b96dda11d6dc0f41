// Stand-in helper for the service stand-ins: their small JSON files in the device's data folder and beside the stubs.
using System;
using System.IO;
using System.Text.Json;

namespace Host
{
    internal static class ServiceFiles
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { WriteIndented = true, ReadCommentHandling = JsonCommentHandling.Skip };

        public static T Load<T>(string name) where T : new() => Read<T>(Device.DataPath(name));

        public static void Save(string name, object value) =>
            File.WriteAllText(Device.DataPath(name), JsonSerializer.Serialize(value, Options));

        /// <summary>A settings file kept in stubs/ and copied beside the program as stubs/....</summary>
        public static T Settings<T>(string relativePath) where T : new() =>
            Read<T>(Path.Combine(AppContext.BaseDirectory, "stubs", relativePath));

        static T Read<T>(string path) where T : new() =>
            File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), Options) : new T();
    }
}
