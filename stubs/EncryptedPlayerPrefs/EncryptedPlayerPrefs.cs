// Stand-in for the EncryptedPlayerPrefs script: values in UnityEngine.PlayerPrefs with a hash check; a changed value reads as the default.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
    public static string[] keys;

    static string Hash(string key, string value, int index)
    {
        string secret = keys != null && keys.Length > 0 ? keys[index % keys.Length] : string.Empty;
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(key + value + secret)));
    }

    static void Save(string key, string value)
    {
        int index = (key.Length + value.Length) % Math.Max(1, keys?.Length ?? 1);
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.SetString("md5" + key, index + ":" + Hash(key, value, index));
    }

    static string Load(string key)
    {
        if (!PlayerPrefs.HasKey(key))
            return null;
        string value = PlayerPrefs.GetString(key, string.Empty);
        string[] check = PlayerPrefs.GetString("md5" + key, string.Empty).Split(':');
        bool ok = check.Length == 2 && int.TryParse(check[0], out int index) && check[1] == Hash(key, value, index);
        return ok ? value : null;
    }

    public static void SetString(string key, string value) => Save(key, value);

    public static string GetString(string key, string defaultValue) => Load(key) ?? defaultValue;

    public static void SetInt(string key, int value) => Save(key, value.ToString(CultureInfo.InvariantCulture));

    public static int GetInt(string key, int defaultValue) =>
        int.TryParse(Load(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;

    public static void SetFloat(string key, float value) => Save(key, value.ToString("R", CultureInfo.InvariantCulture));

    public static float GetFloat(string key, float defaultValue) =>
        float.TryParse(Load(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
}
