// Stand-in for the BepInEx 5 mod loader: the plugin attributes, the logger and the one call that
// loads a plugin.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public sealed class BepInPlugin : Attribute
    {
        public readonly string GUID, Name;
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }
        public readonly string DependencyGUID;
        public readonly DependencyFlags Flags;
        public BepInDependency(string DependencyGUID, DependencyFlags Flags) { this.DependencyGUID = DependencyGUID; this.Flags = Flags; }
    }

    /// <summary>The game's process the plugin runs in; this stand-in loader runs it anywhere.</summary>
    public sealed class BepInProcess : Attribute
    {
        public readonly string ProcessName;
        public BepInProcess(string ProcessName) => this.ProcessName = ProcessName;
    }

    public sealed class PluginInfo
    {
        public string Location { get; internal set; }
        public BaseUnityPlugin Instance { get; internal set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; }
        protected BaseUnityPlugin() => Logger = new(GetType().GetCustomAttribute<BepInPlugin>().Name);
    }
}

namespace BepInEx.Logging
{
    /// <summary>Writes to the console.</summary>
    public sealed class ManualLogSource
    {
        readonly string sourceName;
        public ManualLogSource(string sourceName) => this.sourceName = sourceName;
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{sourceName}] {data}");
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new();

        /// <summary>
        /// Refuses the plugin while a hard dependency is not loaded; records its info before the
        /// type is touched (its static fields may read PluginInfos), then creates its object and
        /// component, which runs Awake.
        /// </summary>
        public static PluginInfo LoadPlugin(Type pluginType)
        {
            var metadata = pluginType.GetCustomAttribute<BepInPlugin>();
            var missing = pluginType.GetCustomAttributes<BepInDependency>()
                .Where(d => d.Flags == BepInDependency.DependencyFlags.HardDependency && !PluginInfos.ContainsKey(d.DependencyGUID));
            if (missing.Any())
                throw new InvalidOperationException($"{metadata.Name} needs {missing.First().DependencyGUID}, which is not loaded");
            var info = PluginInfos[metadata.GUID] = new() { Location = pluginType.Assembly.Location };
            info.Instance = (BaseUnityPlugin)new GameObject(metadata.Name).AddComponent(pluginType);
            return info;
        }
    }
}
