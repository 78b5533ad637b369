// Stand-in for Easy Save 2: saves, loads, checks and deletes real files (as text); a relative path lies under Application.persistentDataPath, an absolute one is used as it is.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public class ES2
{
    static string FullPath(string path)
    {
        return Path.IsPathRooted(path) ? path : Path.Combine(Application.persistentDataPath, path);
    }

    public static void Save<T>(T data, string path)
    {
        var file = FullPath(path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, Convert.ToString(data, CultureInfo.InvariantCulture));
    }

    public static T Load<T>(string path)
    {
        var text = File.ReadAllText(FullPath(path));
        return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
    }

    public static bool Exists(string path)
    {
        var file = FullPath(path);
        return File.Exists(file) || Directory.Exists(file);
    }

    /// <summary>Deletes the file, or a whole folder with what it holds.</summary>
    public static void Delete(string path)
    {
        var file = FullPath(path);
        if (Directory.Exists(file)) Directory.Delete(file, true);
        else if (File.Exists(file)) File.Delete(file);
    }
}
