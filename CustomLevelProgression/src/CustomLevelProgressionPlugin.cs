using BepInEx;
using BepInEx.IL2CPP;
using HarmonyLib;

namespace CustomLevelProgression
{
    /// <summary>
    /// Level progression services for other plug-ins: extended player agents, networked packets and
    /// replicators, custom warden events and light sequences.
    /// </summary>
    [BepInPlugin(GUID, NAME, VERSION)]
    public class CustomLevelProgressionPlugin : BasePlugin
    {
        public const string GUID = "dev.fendavex.gtfo.CustomLevelProgression";
        public const string NAME = "CustomLevelProgression";
        public const string VERSION = "1.0.0";

        public override void Load()
        {
            new Harmony(GUID).PatchAll();
        }
    }
}
