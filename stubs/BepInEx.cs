// A plain stand-in for the BepInEx mod loader.
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version) => this.GUID = GUID;

        public string GUID { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        /// <summary>
        /// Each access builds a new ConfigFile here, while BepInEx keeps one per plugin.
        /// </summary>
        public ConfigFile Config => new(Path.Combine("config", GetType().GetCustomAttribute<BepInPlugin>()!.GUID + ".cfg"));
    }
}

namespace BepInEx.Configuration
{
    public sealed class ConfigFile(string path)
    {
        // Reads a line "Key = Value" of the file, else takes the default.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            // Unlike BepInEx, this ignores the section and parses only enums.
            string[]? setting = File.Exists(path) ? File.ReadLines(path).Select(line => line.Split('=', 2)).FirstOrDefault(setting => setting[0].Trim() == key) : null;
            return new(setting == null ? defaultValue : (T)Enum.Parse(typeof(T), setting[1]));
        }
    }

    public sealed record ConfigEntry<T>(T Value);

    public sealed record ConfigDescription(string Description);
}

namespace BepInEx.Logging
{
    public static class Logger
    {
        public static ManualLogSource CreateLogSource(string sourceName) => new(sourceName);
    }

    public sealed class ManualLogSource(string sourceName)
    {
        public void LogInfo(object data) => Console.WriteLine($"[{sourceName}] {data}");
    }
}
