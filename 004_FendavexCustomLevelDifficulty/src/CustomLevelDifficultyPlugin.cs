/*
 * Entry point loaded by BepInEx: it registers the listener component type with the IL2CPP runtime,
 * then applies every Harmony patch class in this assembly under the plugin GUID.
 */
using BepInEx;
using BepInEx.IL2CPP;
using Fendavex.CustomLevelDifficulty.Data;
using Gear;
using HarmonyLib;
using MTFO.Managers;
using Newtonsoft.Json;
using Player;
using SNetwork;
using UnhollowerRuntimeLib;
using UnityEngine;

namespace Fendavex.CustomLevelDifficulty
{
    [BepInPlugin(GUID, NAME, VERSION)]
    public class CustomLevelDifficultyPlugin : BasePlugin
    {
        public const string GUID = "dev.fendavex.gtfo.CustomLevelDifficulty";
        public const string NAME = "CustomLevelDifficulty";
        public const string VERSION = "1.0.0";
        public const string AUTHOR = "Fendavex";

        /// <summary>
        /// Registration has to happen before any AddComponent call for the listener, which
        /// StartupPatch makes later through ExpeditionChangeListener.Create.
        /// </summary>
        public override void Load()
        {
            // Plugin startup logic
            // Register the ExpeditionChangeListener class which will be added to a gameobject
            ClassInjector.RegisterTypeInIl2Cpp<ExpeditionChangeListener>();
            new Harmony(GUID).PatchAll();
        }
    }
}
