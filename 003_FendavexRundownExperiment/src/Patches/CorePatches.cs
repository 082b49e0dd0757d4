using Fendavex.CustomProgression;
using Fendavex.RundownExperiment.LightControllers;
using Fendavex.RundownExperiment.Progression;
using Fendavex.RundownExperiment.Utils;
using HarmonyLib;

namespace Fendavex.RundownExperiment.Patches
{
    /// <summary>
    /// Installs the game-state hooks, the startup text patch and gameplay hooks, and registers the
    /// custom components.
    /// </summary>
    internal class CorePatches : CustomPatch
    {
        public CorePatches(Harmony harmony) : base(harmony) { }

        public override void Patch()
        {
            //Register All Hooks
            CreatePatch(typeof(GS_Startup), typeof(RundownExperimentHooks), "Enter", null, null, null, "OnStartup", null, null, null, null, null);
            // Each state's Enter gets a postfix that runs the matching RundownExperimentHooks
            // handler after the game has entered that state.
            CreatePatch(typeof(GS_Offline), typeof(RundownExperimentHooks), "Enter", null, null, null, "OnOffline", null, null, null, null, null);
            CreatePatch(typeof(GS_ExpeditionFail), typeof(RundownExperimentHooks), "Enter", null, null, null, "OnExpeditionFail", null, null, null, null, null);
            CreatePatch(typeof(GS_ExpeditionSuccess), typeof(RundownExperimentHooks), "Enter", null, null, null, "OnExpeditionSuccess", null, null, null, null, null);
            CreatePatch(typeof(GS_InLevel), typeof(RundownExperimentHooks), "Enter", null, null, null, "OnInLevel", null, null, null, null, null);
            CreatePatch(typeof(GS_AfterLevel), typeof(RundownExperimentHooks), "Enter", null, null, null, "OnInAfterLevel", null, null, null, null, null);
            CreatePatch(typeof(GS_Generating), typeof(RundownExperimentHooks), "Enter", null, null, null, "OnGenerating", null, null, null, null, null);
            CreatePatch(typeof(GS_ReadyToStopElevatorRide), typeof(RundownExperimentHooks), "Enter", null, null, null, "OnReadyToStopElevatorRide", null, null, null, null, null);
            CreatePatch(typeof(GS_Lobby), typeof(RundownExperimentHooks), "Enter", null, null, null, "OnEnterLobby", null, null, null, null, null);

            //Set Startup Screen
            CreatePatch(typeof(CellMenu.CM_StartupScreen), typeof(CorePatches), "SetText", null, "SetStartupText", null, null, null, null, null, null, null);

            //Elevator Fixes
            CreatePatch(typeof(ElevatorCargoCage), typeof(RundownExperimentHooks), "SpawnObjectiveItemsInLandingArea", null, "PreventObjectivesFromSpawning", null, null, null, null, null, null, null);
            // Extend and retract share one prefix, so both arm motions are handled the same way.
            CreatePatch(typeof(ElevatorCage), typeof(RundownExperimentHooks), "ExtendCargoArm", null, "PreventArmExtension", null, null, null, null, null, null, null);
            CreatePatch(typeof(ElevatorCage), typeof(RundownExperimentHooks), "RetractCargoArm", null, "PreventArmExtension", null, null, null, null, null, null, null);

            //E1 Fixes
            CreatePatch(typeof(LevelGeneration.LG_PowerGenerator_Core), typeof(RundownExperimentHooks), "OnStateChange", null, null, null, "OnPowerGeneratorStateChange", null, null, null, null, null);

            //Timer For A2
            CreatePatch(typeof(WardenObjectiveManager), typeof(RundownExperimentHooks), "OnStateChange", null, null, null, "OnWardenObjectiveStateChange", null, null, null, null, null);

            // The melee hooks (attack-hit exit, item 160 tags) are the Patches/Gear classes.

            //Bypass Level Retry Screen (this is so scuffed)
            CreatePatch(typeof(WardenObjectiveManager), typeof(RundownExperimentHooks), "CheckExpeditionFailed", null, "CheckExpeditionFailed", null, null, null, null, null, null, null);



            //Register Custom Classes
            TryRegisterType<PlayerLobbyChecker>();
            // Every light controller class must be registered before InitializeList can
            // AddComponent it.
            TryRegisterType<LightControllerBase>();
            TryRegisterType<A2DependentLightController>();
            TryRegisterType<A1LightController>();
            TryRegisterType<A2LightController>();
            TryRegisterType<B1LightController>();
            TryRegisterType<B2LightController>();
            TryRegisterType<B3LightController>();
            TryRegisterType<CoroutineHandler>();
            TryRegisterType<ProgressionLightController>();
            TryRegisterType<LevelProgression>();

            // The nested puzzle component is registered here alongside the other custom types.
            TryRegisterType<Fendavex.RundownExperiment.TerminalPuzzles.B2TerminalPuzzle.PuzzleComponent>();
        }


        /// <summary>
        /// Prefix that rewrites the text passed to SetText through the ref parameter, before the
        /// screen shows it.
        /// </summary>
        static internal void SetStartupText(CellMenu.CM_StartupScreen __instance, ref string txt)
        {

            // After a load failure the screen shows the stored error and relabels the start
            // button. Otherwise the fixed flavour text is shown.
            if (RundownExperimentCoreMain.failedToLoad)
            {
                txt = $"<b><size=150%><color=red>AN INTERNAL ERROR WITH RUNDOWN EXPERIMENT PLUGIN.</color>\r\nYou can still continue, but shit will break</size></b>\r\n\r\n" +
                $"<size=150%>Error Message: <color=orange>{RundownExperimentCoreMain.errorMessage}"
                ;

                __instance.m_btnStart.SetText("START GAME ANYWAY");
            }
            else
                txt = $"<b>Attempting to connect to server...</b>\r\n<size=80%><color=red>Request timed out... retrying...</color>\r\n<color=red>Request timed out... retrying...</color>\r\n<color=red>Request timed out... retrying...</color>\r\n<color=yellow>Failed to connect to server... returning to fallback...</color></size>\r\n\r\n<color=orange>Warning: Experimental Version Detected.\r\n\r\n<b>ARE YOU SURE WHAT YOU ARE DOING IS WORTH IT?</b></color>";


        }
    }
}
