// Stand-in for BepInEx's IL2CPP chainloader (BepInEx.IL2CPP): the plug-in base class, and the loader that finds
// [BepInPlugin] classes in a folder's assemblies, orders them by [BepInDependency], skips a duplicate GUID or a
// plug-in whose hard dependency is missing, and calls Load().
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;

namespace BepInEx.IL2CPP
{
    public abstract class BasePlugin
    {
        protected BasePlugin() => Log = Logger.CreateLogSource(GetType().GetCustomAttribute<BepInPlugin>()?.Name ?? GetType().Name);

        public ManualLogSource Log { get; }

        public abstract void Load();

        public virtual bool Unload() => false;
    }

    public static class IL2CPPChainloader
    {
        private static readonly ManualLogSource log = Logger.CreateLogSource("BepInEx");

        public static Dictionary<string, BasePlugin> Plugins { get; } = new();

        public static void LoadPlugins(string directory)
        {
            var found = new Dictionary<string, Type>();
            foreach (var file in Directory.GetFiles(directory, "*.dll").OrderBy(f => f, StringComparer.Ordinal))
            {
                var assembly = Assembly.LoadFrom(file);
                if (!assembly.GetReferencedAssemblies().Any(a => a.Name == "BepInEx"))
                {
                    continue;
                }
                foreach (var type in assembly.GetTypes().Where(t => typeof(BasePlugin).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    var info = type.GetCustomAttribute<BepInPlugin>();
                    if (info == null)
                    {
                        continue;
                    }
                    // Of two plug-ins with one GUID, the one in the earlier file wins here;
                    // BepInEx keeps the one with the higher version.
                    if (!found.TryAdd(info.GUID, type))
                    {
                        log.LogWarning($"Skipping [{type.FullName}] because a plugin with the GUID {info.GUID} ([{found[info.GUID].FullName}]) was already found");
                    }
                }
            }
            log.LogMessage($"{found.Count} plugins to load");

            foreach (var guid in found.Keys.OrderBy(g => g, StringComparer.Ordinal))
            {
                Load(guid, found);
            }
        }

        private static bool Load(string guid, Dictionary<string, Type> found)
        {
            if (Plugins.ContainsKey(guid))
            {
                return true;
            }
            if (!found.TryGetValue(guid, out var type))
            {
                return false;
            }
            var info = type.GetCustomAttribute<BepInPlugin>();
            foreach (var dependency in type.GetCustomAttributes<BepInDependency>())
            {
                if (!Load(dependency.DependencyGUID, found) && dependency.Flags.HasFlag(BepInDependency.DependencyFlags.HardDependency))
                {
                    log.LogError($"Could not load [{info.Name} {info.Version}] because it has a missing or unloadable hard dependency: {dependency.DependencyGUID}");
                    return false;
                }
            }
            log.LogInfo($"Loading [{info.Name} {info.Version}]");
            var plugin = (BasePlugin)Activator.CreateInstance(type);
            Plugins[guid] = plugin;
            // An exception from Load escapes here and stops the remaining plug-ins; BepInEx
            // catches and logs it per plug-in.
            plugin.Load();
            return true;
        }
    }
}
