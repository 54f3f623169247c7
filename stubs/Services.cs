// Stand-in for the Unity engine's UnityEngine static services and attributes: Time, Random, Debug,
// PlayerPrefs (kept in a plain text file) and the inspector attributes the scripts carry.
// Not the engine; just enough for the game's scripts to run in a console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;

namespace UnityEngine;

public static class Time
{
    static float scale = 1f;
    internal static bool inFixedStep;

    public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
    // Inside FixedUpdate it is the fixed step, as in Unity.
    public static float deltaTime => inFixedStep ? fixedDeltaTime : PlayerLoop.FrameTime * scale;
    public static float fixedDeltaTime => 0.02f;

    internal static void Reset()
    {
        scale = 1f;
        inFixedStep = false;
    }
}

public static class Random
{
    static System.Random rng = new();

    public static void InitState(int seed) => rng = new System.Random(seed);

    // 0..1, both ends possible.
    public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);

    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

    public static int Range(int minInclusive, int maxExclusive) => maxExclusive > minInclusive ? rng.Next(minInclusive, maxExclusive) : minInclusive;

    public static Vector2 insideUnitCircle
    {
        get
        {
            float angle = value * 2f * MathF.PI, radius = MathF.Sqrt(value);
            return new Vector2(MathF.Cos(angle), MathF.Sin(angle)) * radius;
        }
    }
}

public static class Debug
{
    public static void Log(object message) => Console.Error.WriteLine("[log] " + message);
    public static void LogWarning(object message) => Console.Error.WriteLine("[warning] " + message);
    public static void LogError(object message) => Console.Error.WriteLine("[error] " + message);
}

// Kept as "key<TAB>int|float<TAB>value" lines in the file named by PLAYERPREFS_FILE, else in
// <ApplicationData>/tunnel-crawler/playerprefs.txt. Loaded on first access; written by Save.
public static class PlayerPrefs
{
    static Dictionary<string, object> cache;

    static Dictionary<string, object> Data => cache ??= Load();

    static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") is { Length: > 0 } path ? path
        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "tunnel-crawler", "playerprefs.txt");

    public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
    public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
    public static void SetInt(string key, int value) => Data[key] = value;
    public static void SetFloat(string key, float value) => Data[key] = value;
    public static void DeleteKey(string key) => Data.Remove(key);

    public static void Save()
    {
        string path = FilePath;
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        File.WriteAllLines(path, Data.Select(pair =>
            string.Format(CultureInfo.InvariantCulture, "{0}\t{1}\t{2}", pair.Key, pair.Value is int ? "int" : "float", pair.Value)));
    }

    static Dictionary<string, object> Load()
    {
        Dictionary<string, object> data = new();
        string path = FilePath;
        foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : Array.Empty<string>())
        {
            string[] parts = line.Split('\t');
            if (parts.Length != 3)
                continue;
            if (parts[1] == "int" && int.TryParse(parts[2], CultureInfo.InvariantCulture, out int i))
                data[parts[0]] = i;
            else if (parts[1] == "float" && float.TryParse(parts[2], CultureInfo.InvariantCulture, out float f))
                data[parts[0]] = f;
        }
        return data;
    }

    // Drops the in-memory copy; the next access reads the file again.
    internal static void Forget() => cache = null;
}

// Inspector attributes: carried by the scripts, read only by Instantiate (SerializeField).
[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

[AttributeUsage(AttributeTargets.Field)]
public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

[AttributeUsage(AttributeTargets.Field)]
public sealed class TextAreaAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Class)]
public sealed class CreateAssetMenuAttribute : Attribute
{
    public string fileName { get; set; }
    public string menuName { get; set; }
}

[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

// Recorded only: AddComponent does not add the required component.
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
