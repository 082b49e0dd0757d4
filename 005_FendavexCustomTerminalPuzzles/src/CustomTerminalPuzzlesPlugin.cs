/*
 * Plugin entry point: Load keeps the loader's log source, empties the ExtendedTerminal list and
 * applies every Harmony patch in this assembly under the plugin GUID.
 */
using BepInEx;
using BepInEx.IL2CPP;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace Fendavex.CustomTerminalPuzzles;

[BepInPlugin(GUID, NAME, VERSION)]
public class CustomTerminalPuzzlesPlugin : BasePlugin
{
    public const string GUID = "dev.fendavex.gtfo.CustomTerminalPuzzles";
    public const string NAME = "CustomTerminalPuzzles";
    public const string VERSION = "1.0.0";
    public const string AUTHOR = "Fendavex";

    private static ManualLogSource manualLog;

    internal static ManualLogSource ManualLog => manualLog;

    public override void Load()
    {
        manualLog = Log;

        ExtendedTerminal.ClearExtendedTerminals();

        new Harmony(GUID).PatchAll();
    }

    /// <summary>
    /// The three log helpers do nothing until Load has stored the log source.
    /// </summary>
    internal static void LogWarning(object message)
    {
        manualLog?.LogWarning(message);
    }

    internal static void LogInfo(object message)
    {
        manualLog?.LogInfo(message);
    }

    internal static void LogError(object message)
    {
        manualLog?.LogError(message);
    }
}
