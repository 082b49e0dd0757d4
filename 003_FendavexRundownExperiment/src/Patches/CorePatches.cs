/*
 * Installs the Harmony hooks this mod relies on and registers its custom component types. Game
 * state Enter methods, elevator cargo calls, generator and warden objective state changes, and the
 * expedition-failed check are forwarded to RundownExperimentHooks. The startup screen text is set
 * here. Type registration happens in the same Patch call, after the hooks are created.
 */
using Fendavex.CustomProgression;
using Fendavex.RundownExperiment.LightControllers;
using Fendavex.RundownExperiment.Progression;
using Fendavex.RundownExperiment.Utils;
using HarmonyLib;

namespace Fendavex.RundownExperiment.Patches
{
    internal class CorePatches : CustomPatch
    {
        public CorePatches(Harmony harmony) : base(harmony) { }

        public override void Patch()
        {
            //Register All Hooks
            CreatePatch(typeof(GS_Startup), typeof(RundownExperimentHooks), "Enter", postfix: "OnStartup");
            // Each game state hook is a postfix, so it runs after the state's own Enter work.
            CreatePatch(typeof(GS_Offline), typeof(RundownExperimentHooks), "Enter", postfix: "OnOffline");
            CreatePatch(typeof(GS_ExpeditionFail), typeof(RundownExperimentHooks), "Enter", postfix: "OnExpeditionFail");
            CreatePatch(typeof(GS_ExpeditionSuccess), typeof(RundownExperimentHooks), "Enter", postfix: "OnExpeditionSuccess");
            CreatePatch(typeof(GS_InLevel), typeof(RundownExperimentHooks), "Enter", postfix: "OnInLevel");
            CreatePatch(typeof(GS_AfterLevel), typeof(RundownExperimentHooks), "Enter", postfix: "OnInAfterLevel");
            CreatePatch(typeof(GS_Generating), typeof(RundownExperimentHooks), "Enter", postfix: "OnGenerating");
            CreatePatch(typeof(GS_ReadyToStopElevatorRide), typeof(RundownExperimentHooks), "Enter", postfix: "OnReadyToStopElevatorRide");
            CreatePatch(typeof(GS_Lobby), typeof(RundownExperimentHooks), "Enter", postfix: "OnEnterLobby");

            //Set Startup Screen
            CreatePatch(typeof(CellMenu.CM_StartupScreen), typeof(CorePatches), "SetText", prefix: "SetStartupText");

            //Elevator Fixes
            CreatePatch(typeof(ElevatorCargoCage), typeof(RundownExperimentHooks), "SpawnObjectiveItemsInLandingArea", prefix: "PreventObjectivesFromSpawning");
            // Extending and retracting both route to the same prefix, PreventArmExtension.
            CreatePatch(typeof(ElevatorCage), typeof(RundownExperimentHooks), "ExtendCargoArm", prefix: "PreventArmExtension");
            CreatePatch(typeof(ElevatorCage), typeof(RundownExperimentHooks), "RetractCargoArm", prefix: "PreventArmExtension");

            //E1 Fixes
            CreatePatch(typeof(LevelGeneration.LG_PowerGenerator_Core), typeof(RundownExperimentHooks), "OnStateChange", postfix: "OnPowerGeneratorStateChange");

            //Timer For A2
            CreatePatch(typeof(WardenObjectiveManager), typeof(RundownExperimentHooks), "OnStateChange", postfix: "OnWardenObjectiveStateChange");

            // The melee hooks (attack-hit exit, item 160 tags) are the Patches/Gear classes.

            //Bypass Level Retry Screen (this is so scuffed)
            CreatePatch(typeof(WardenObjectiveManager), typeof(RundownExperimentHooks), "CheckExpeditionFailed", prefix: "CheckExpeditionFailed");



            //Register Custom Classes
            TryRegisterType<PlayerLobbyChecker>();
            // Each base light class is registered ahead of the light classes that derive from it.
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

            // The puzzle component is a nested type inside B2TerminalPuzzle.
            TryRegisterType<Fendavex.RundownExperiment.TerminalPuzzles.B2TerminalPuzzle.PuzzleComponent>();
        }


        /// <summary>
        /// As a prefix that takes txt by reference, this replaces the text the startup screen's
        /// SetText receives. It returns nothing, so the original always runs with the new text. On
        /// a load failure the text is the failure message followed by the error, and the start
        /// button is relabeled so the player can still go on.
        /// </summary>
        static internal void SetStartupText(CellMenu.CM_StartupScreen __instance, ref string txt)
        {

            if (RundownExperimentCoreMain.failedToLoad)
            {
                txt = RundownExperimentCoreMain.LOAD_FAIL_MESSAGE + RundownExperimentCoreMain.errorMessage;

                __instance.m_btnStart.SetText("START GAME ANYWAY");
            }
            else
                txt = RundownExperimentCoreMain.NORMAL_WELCOME_MESSAGE;


        }
    }
}
