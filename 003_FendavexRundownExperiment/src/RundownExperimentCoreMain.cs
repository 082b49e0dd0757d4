/*
 * Boots the plugin under BepInEx's IL2CPP loader. Load stores the logger and creates one Harmony
 * instance keyed by the GUID. It then applies the hand-written patch groups, followed by every
 * attribute-marked patch in the assembly. After that it writes a scripted run of log lines and
 * registers syringes and terminal puzzles. The logger and Harmony instance are shared with the
 * rest of the plugin through read-only properties and the Log* wrappers, and they only hold values
 * once Load has run.
 */
using System;
using System.Collections.Generic;

using BepInEx;
using BepInEx.IL2CPP;
using BepInEx.Logging;

using HarmonyLib;

using Fendavex.RundownExperiment.Patches;
using Fendavex.CustomTerminalPuzzles;
using Fendavex.RundownExperiment.TerminalPuzzles;
using Fendavex.CustomSyringes;
using Fendavex.RundownExperiment.Syringes;
using Fendavex.RundownExperiment.Utils.CustomSNet;

namespace Fendavex.RundownExperiment
{
    /// <summary>
    /// The first generation's entry, loaded through RundownExperimentPlugin, whose hard dependencies make the
    /// syringe and terminal puzzle handlers exist when Load registers syringes and puzzles with them.
    /// </summary>
    public class RundownExperimentCoreMain : BasePlugin
    {
        public const string MODNAME = "RundownExperimentCore";
        public const string AUTHOR = "Fendavex";
        public const string GUID = "dev.fendavex.gtfo.RundownExperimentCore";
        public const string VERSION = "1.0.0";

        public const string NORMAL_WELCOME_MESSAGE = "<b>Attempting to connect to server...</b>\r\n<size=80%><color=red>Request timed out... retrying...</color>\r\n<color=red>Request timed out... retrying...</color>\r\n<color=red>Request timed out... retrying...</color>\r\n<color=yellow>Failed to connect to server... returning to fallback...</color></size>\r\n\r\n<color=orange>Warning: Experimental Version Detected.\r\n\r\n<b>ARE YOU SURE WHAT YOU ARE DOING IS WORTH IT?</b></color>";
        public const string LOAD_FAIL_MESSAGE = "<b><size=150%><color=red>AN INTERNAL ERROR WITH RUNDOWN EXPERIMENT PLUGIN.</color>\r\nYou can still continue, but shit will break</size></b>\r\n\r\n<size=150%>Error Message: <color=orange>";

        /// <summary>
        /// Read-only access for other classes; it returns null until Load assigns the field.
        /// </summary>
        public static ManualLogSource ManualLog
        {
            get => manualLog;
        }
        public static Harmony Harmony
        {
            get => harmony;
        }

        private static Harmony harmony;
        private static ManualLogSource manualLog;

        // Events
        private static List<CustomPatch> GetPatches()
        {
            List<CustomPatch> patches = new List<CustomPatch>();

            patches.Add(new CorePatches(harmony));
            LogWarning("Skipped BWA_Patches as it fails to register BWA_IncreasingFireRate in IL2CPP");
            patches.Add(new ReplicatorWrapper.CustomSNetPatches(harmony));

            return patches;
        }

        /// <summary>
        /// Cleared at the start of Load and read after patching. When it is true the scripted
        /// connection log lines are skipped, but syringe and puzzle registration still run.
        /// </summary>
        internal static bool failedToLoad;
        internal static string errorMessage;

        public override void Load()
        {
            // Assigned first because GetPatches logs through LogWarning, which silently does
            // nothing while manualLog is still null.
            manualLog = Log;
            failedToLoad = false;

            // Created before GetPatches because each patch group is constructed with this
            // instance.
            harmony = new Harmony(GUID);
            List<CustomPatch> patches = GetPatches();

            for (int i = 0; i < patches.Count; i++)
            {
                var patch = patches[i];
                patch.Patch();
            }

            // PatchAll with no argument scans this assembly for classes marked with HarmonyPatch,
            // such as the door and rundown page hooks, and applies them through the same instance
            // as the hand-written groups.
            harmony.PatchAll();

            if (!failedToLoad)
            {
                Console.WriteLine();
                Log.LogMessage("$ connect \"rundown://servers.santonianindustries.com/main\"");
                Log.LogInfo("Attempting to connect to main rundown server...");
                Log.LogError("Error 504: Request timed out after 10000ms. Retrying...");
                Log.LogError("Error 504: Request timed out after 10000ms. Retrying...");
                Log.LogError("Error 504: Request timed out after 10000ms. Retrying...");
                Log.LogError("Failed to connect to server after 3 retries. Connecting to fallback...");
                Log.LogInfo("Successfully connected to server exp-rundown-0le29sje-sk2jdi-kwgfk");
                Log.LogMessage("\r\nEXPERIMENTAL VERSION DETECTED\r\n\r\nA r e   y o u   s u r e   w h a t   y o u   a r e   d o i n g   i s   w o r t h   i t ?");
                Log.LogMessage("Awaiting key exchange...");
            }

            // Registration runs whether or not loading failed. The handlers key syringes and
            // puzzles by these numeric ids.
            CustomSyringeHandler.RegisterSyringe(152u, new IL2CPP_Syringe());
            CustomSyringeHandler.RegisterSyringe(155u, new IVx_Syringe());
            CustomSyringeHandler.RegisterSyringe(156u, new I4LP_Syringe());
            CustomTerminalPuzzleHandler.RegisterCustomPuzzle<B2TerminalPuzzle>(75u);
            CustomTerminalPuzzleHandler.RegisterCustomPuzzle<B3LogsPuzzle>(78u);
        }

        #region IL2CPP Debug Logging
        /// <summary>
        /// Each wrapper forwards to the stored logger and drops the message while Load has not yet
        /// run, so static code can call these at any time without a null check.
        /// </summary>
        public static void LogDebug(object message)
        {
            manualLog?.LogDebug(message);
        }
        public static void LogError(object message)
        {
            manualLog?.LogError(message);
        }
        public static void LogFatal(object message)
        {
            manualLog?.LogFatal(message);
        }
        public static void LogInfo(object message)
        {
            manualLog?.LogInfo(message);
        }
        public static void LogMessage(object message)
        {
            manualLog?.LogMessage(message);
        }
        public static void LogWarning(object message)
        {
            manualLog?.LogWarning(message);
        }
        #endregion
    }
}
