// Stand-in for the EncryptedPlayerPrefs script: values in UnityEngine.PlayerPrefs with a hash check; a changed value reads as the default.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
    public static string[] keys;

    static string Hash(string key, string value)
    {
        string secret = keys == null ? string.Empty : string.Concat(keys);
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(key + value + secret)));
    }

    static void Save(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.SetString("md5" + key, Hash(key, value));
    }

    // Null when the key is missing or its value does not match its hash.
    static string Load(string key)
    {
        string value = PlayerPrefs.GetString(key, string.Empty);
        return PlayerPrefs.GetString("md5" + key, string.Empty) == Hash(key, value) ? value : null;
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
