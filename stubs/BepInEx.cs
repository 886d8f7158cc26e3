// Stand-in for BepInEx: the plug-in base class and attributes, the chainloader step that loads
// plug-ins, a config file of [Section] and Key = value lines, and a log source that prints.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx {
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
        public BepInPlugin(string guid, string name, string version) { GUID = guid; Name = name; Version = version; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }
        /// <summary>
        /// The dependency is ignored in this stub. BepInEx keeps it, loads the plug-in after that
        /// GUID, and skips the plug-in when a hard dependency is missing.
        /// </summary>
        public BepInDependency(string dependencyGUID, DependencyFlags flags = DependencyFlags.HardDependency) { }
    }

    public static class Paths {
        public static string ConfigPath = Path.Combine(AppContext.BaseDirectory, "BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour {
        protected ManualLogSource Logger { get; }
        protected ConfigFile Config { get; }

        protected BaseUnityPlugin() {
            var metadata = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(metadata.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, metadata.GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Bootstrap {
    public class PluginInfo {
        public BepInPlugin Metadata;
    }

    public static class Chainloader {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new();

        /// <summary>As BepInEx does for each plug-in class: an object holding it as a component, whose Awake runs at once.</summary>
        public static void LoadPlugins(params Type[] pluginTypes) {
            // Plug-ins load here in the order they are passed. BepInEx instead sorts plug-ins by
            // their dependencies before loading them.
            foreach (var type in pluginTypes) {
                var metadata = type.GetCustomAttribute<BepInPlugin>();
                PluginInfos[metadata.GUID] = new PluginInfo { Metadata = metadata };
                new GameObject(metadata.Name).AddComponent(type);
            }
        }
    }
}

namespace BepInEx.Configuration {
    public class ConfigDefinition {
        public string Section { get; }
        public string Key { get; }
        public ConfigDefinition(string section, string key) { Section = section; Key = key; }
    }

    public abstract class ConfigEntryBase {
        public ConfigDefinition Definition { get; internal set; }
        public string Description { get; internal set; }
        internal abstract string Text { get; }
    }

    public class ConfigEntry<T> : ConfigEntryBase {
        internal ConfigFile file;
        T value;
        public event EventHandler SettingChanged;

        public T Value {
            get => value;
            set {
                // This stub saves and raises SettingChanged on every set, even to an equal value.
                // BepInEx returns early when the value is unchanged.
                this.value = value;
                file.Save();
                SettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal ConfigEntry(T value) => this.value = value;
        internal override string Text => Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public class ConfigFile {
        public string ConfigFilePath { get; }
        readonly Dictionary<(string, string), string> saved = new();
        readonly List<ConfigEntryBase> entries = new();

        public ConfigFile(string configPath) {
            ConfigFilePath = configPath;
            if (!File.Exists(configPath)) return;
            var section = "";
            foreach (var line in File.ReadAllLines(configPath).Select(l => l.Trim())) {
                if (line.StartsWith("[")) section = line.Trim('[', ']');
                else if (!line.StartsWith("#") && line.Contains("=")) saved[(section, line.Split('=')[0].Trim())] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
        }

        /// <summary>A value already in the file wins over the default.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) {
            var value = saved.TryGetValue((section, key), out var text) ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
            var entry = new ConfigEntry<T>(value) { file = this, Definition = new ConfigDefinition(section, key), Description = description };
            // Binding the same section and key twice adds a second entry in this stub. BepInEx
            // hands back the entry already bound.
            entries.Add(entry);
            Save();
            return entry;
        }

        internal void Save() {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllLines(ConfigFilePath, entries.GroupBy(e => e.Definition.Section).SelectMany(section =>
                new[] { $"[{section.Key}]", "" }.Concat(section.SelectMany(e => new[] { "## " + e.Description, $"{e.Definition.Key} = {e.Text}", "" }))));
        }
    }
}

namespace BepInEx.Logging {
    public class ManualLogSource {
        readonly string sourceName;
        public ManualLogSource(string sourceName) => this.sourceName = sourceName;

        void Log(string level, object data) => Console.WriteLine($"[{level,-7}:{sourceName,10}] {data}");
        public void LogDebug(object data) => Log("Debug", data);
        public void LogError(object data) => Log("Error", data);
        public void LogFatal(object data) => Log("Fatal", data);
        public void LogInfo(object data) => Log("Info", data);
        public void LogMessage(object data) => Log("Message", data);
        public void LogWarning(object data) => Log("Warning", data);
    }
}
