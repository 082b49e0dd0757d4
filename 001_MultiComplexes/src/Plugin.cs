using BepInEx;
using BepInEx.IL2CPP;
using HarmonyLib;

namespace MultiComplexes
{
    [BepInPlugin(GUID, NAME, VERSION)]
    public class Plugin : BasePlugin
    {
        public const string GUID = "fendavex.gtfo.PLUGIN";
        public const string NAME = "Plugin";
        public const string VERSION = "1.0.0";

        /// <summary>
        /// Turns on the floor, plug, tile and prefab patches for a multi-complex set; the gate
        /// build and the bundle load do not read it.
        /// </summary>
        public static readonly bool OVERRIDE_BASE_GENERATION = false;

        public override void Load()
        {
            // The Harmony id reuses the plugin GUID. PatchAll applies every [HarmonyPatch] class
            // in this assembly, MainPatch included.
            Harmony harmony = new Harmony(GUID);
            harmony.PatchAll();
        }
    }
}
