// Stand-in for Easy Save 2 (ES2), a save library: each key's value is kept as JSON text in one file,
// ES2.txt, under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public static class ES2
{
    private const string FileName = "ES2.txt";

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, FileName); }
    }

    /// <summary>Stores data under key, replacing what was there; an unreadable file is started anew.</summary>
    public static void Save<T>(T data, string key)
    {
        Dictionary<string, string> entries;
        try
        {
            entries = ReadFile();
        }
        catch (System.Exception)
        {
            entries = new Dictionary<string, string>();
        }
        entries[key] = JsonConvert.SerializeObject(data);
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(entries, Formatting.Indented));
    }

    /// <summary>Throws when the key is absent or the file cannot be read, as the library does.</summary>
    public static T Load<T>(string key)
    {
        Dictionary<string, string> entries = ReadFile();
        string json;
        if (!entries.TryGetValue(key, out json))
        {
            throw new KeyNotFoundException("ES2: no data saved with the key \"" + key + "\"");
        }
        return JsonConvert.DeserializeObject<T>(json);
    }

    /// <summary>False when the file is missing or unreadable, or has no such key.</summary>
    public static bool Exists(string key)
    {
        try
        {
            return ReadFile().ContainsKey(key);
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    /// <summary>The saved entries; an empty set when there is no file yet, a throw when it cannot be parsed.</summary>
    private static Dictionary<string, string> ReadFile()
    {
        if (!File.Exists(FilePath))
        {
            return new Dictionary<string, string>();
        }
        Dictionary<string, string> entries = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath));
        if (entries == null)
        {
            throw new InvalidDataException("ES2: the save file holds no entries");
        }
        return entries;
    }
}
