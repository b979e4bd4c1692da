using System.IO;
using UnityEngine;

/// <summary>
/// Saved strings by key and suffix: GetString/SetString keep them in PlayerPrefs, the File variants as
/// files under Application.persistentDataPath.
/// </summary>
public static class SaveData
{
    public enum Key
    {
        Coins,
        PartUnlock,
        MonsterSlot,
        MonsterTemplate,
        MonsterPlaygroundPos
    }

    // Callers pass two flags whose meaning none of them shows; they are taken and change nothing.
    public static string GetString(Key key, string defaultValue, string suffix = "", bool flag1 = false, bool flag2 = false)
    {
        return PlayerPrefs.GetString(keyName(key, suffix), defaultValue);
    }

    public static void SetString(Key key, string value, string suffix = "", bool flag1 = false, bool flag2 = false)
    {
        PlayerPrefs.SetString(keyName(key, suffix), value);
    }

    public static string GetStringFile(Key key, string defaultValue, string suffix = "", bool flag1 = false, bool flag2 = false)
    {
        string path = filePath(key, suffix);
        return File.Exists(path) ? File.ReadAllText(path) : defaultValue;
    }

    public static void SetStringFile(Key key, string value, string suffix = "", bool flag1 = false, bool flag2 = false)
    {
        string path = filePath(key, suffix);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, value);
    }

    static string keyName(Key key, string suffix)
    {
        return key.ToString() + suffix;
    }

    static string filePath(Key key, string suffix)
    {
        return Path.Combine(Application.persistentDataPath, "SaveData", keyName(key, suffix) + ".txt");
    }
}
