/*
 * Plugin entry point: Load stores BepInEx's logger, empties the handler's syringe list, then
 * applies this assembly's Harmony patches under the GUID.
 */
using BepInEx.IL2CPP;
using BepInEx;

namespace Fendavex.CustomSyringes;

[BepInPlugin(GUID, NAME, VERSION)]
public class CustomSyringePlugin : BasePlugin
{
    public const string GUID = "dev.fendavex.gtfo.CustomSyringes";

    public const string NAME = "CustomSyringes";

    public const string VERSION = "1.0.0";

    public const string AUTHOR = "Fendavex";

    static private BepInEx.Logging.ManualLogSource manualLog = null!;

    internal static BepInEx.Logging.ManualLogSource ManualLog => manualLog;

    public override void Load()
    {
        manualLog = Log;

        CustomSyringeHandler.ClearSyringeList();

        new HarmonyLib.Harmony(GUID).PatchAll();
    }

    /// <summary>
    /// These helpers use ?. so calls made before Load, while manualLog is still null, are silently
    /// dropped.
    /// </summary>
    internal static void LogWarning(object message) => manualLog?.LogWarning(message);

    internal static void LogInfo(object message) => manualLog?.LogInfo(message);

    internal static void LogError(object message) => manualLog?.LogError(message);
}
