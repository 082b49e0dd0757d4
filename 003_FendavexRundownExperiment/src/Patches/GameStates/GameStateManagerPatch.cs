/*
 * Mirrors the game's state machine into GameInfo.CurrentState. Each class is a postfix on one game
 * state's Enter method and writes the matching GameState value. The recorded state therefore
 * changes only after the game's own Enter has finished, so code running inside that Enter still
 * sees the previous value. The startup patch also starts registering C1ReactorPuzzle and
 * UI_PrisonerWindow with Il2Cpp, without waiting for that to finish.
 */
using GameData;
using Fendavex.RundownExperiment.IL2CPPUtils;

using Fendavex.RundownExperiment.Utilities;
using Fendavex.RundownExperiment.Objectives.C1;
using Fendavex.RundownExperiment.UI;

namespace Fendavex.RundownExperiment.Patches.GameStates
{
    using GameInfo = Fendavex.RundownExperiment.Utilities.GameInfo;
    using GameState = Fendavex.RundownExperiment.Utilities.GameState;

    /// <summary>
    /// Postfix runs after GS_AfterLevel.Enter and only touches the recorded state; the game's
    /// transition itself is not altered.
    /// </summary>
    internal class GS_AfterLevelPatch : CustomPatch
    {
        public GS_AfterLevelPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(GS_AfterLevel), "Enter") { }

        public static void Invoke()
        {
            GameInfo.CurrentState = GameState.AfterLevel;
        }
    }

    /// <summary>
    /// Same pattern as the other postfixes: it takes no parameters, since only the fact that Enter
    /// ran matters.
    /// </summary>
    internal class GS_CaptureRecallPatch : CustomPatch
    {
        public GS_CaptureRecallPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(GS_CaptureRecall), "Enter") { }

        public static void Invoke()
        {
            GameInfo.CurrentState = GameState.CaptureRecall;
        }
    }

    internal class GS_ExpeditionAbortPatch : CustomPatch
    {
        public GS_ExpeditionAbortPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(GS_ExpeditionAbort), "Enter") { }

        public static void Invoke()
        {
            GameInfo.CurrentState = GameState.ExpeditionAbort;
        }
    }

    internal class GS_ExpeditionFailPatch : CustomPatch
    {
        public GS_ExpeditionFailPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(GS_ExpeditionFail), "Enter") { }

        public static void Invoke()
        {
            GameInfo.CurrentState = GameState.ExpeditionFail;
        }
    }

    internal class GS_ExpeditionSuccessPatch : CustomPatch
    {
        public GS_ExpeditionSuccessPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(GS_ExpeditionSuccess), "Enter") { }

        public static void Invoke()
        {
            GameInfo.CurrentState = GameState.ExpeditionSuccess;
        }
    }

    /// <summary>
    /// The fake lobby gets its own value rather than sharing Lobby, so readers of CurrentState can
    /// tell the two apart.
    /// </summary>
    internal class GS_FakeLobbyPatch : CustomPatch
    {
        public GS_FakeLobbyPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(GS_FakeLobby), "Enter") { }

        public static void Invoke()
        {
            GameInfo.CurrentState = GameState.FakeLobby;
        }
    }

    internal class GS_GeneratingPatch : CustomPatch
    {
        public GS_GeneratingPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(GS_Generating), "Enter") { }

        public static void Invoke()
        {
            GameInfo.CurrentState = GameState.Generating;
        }
    }

    internal class GS_InLevelPatch : CustomPatch
    {
        public GS_InLevelPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(GS_InLevel), "Enter") { }

        public static void Invoke()
        {
            GameInfo.CurrentState = GameState.InLevel;
        }
    }

    internal class GS_LobbyPatch : CustomPatch
    {
        public GS_LobbyPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(GS_Lobby), "Enter") { }

        public static void Invoke()
        {
            GameInfo.CurrentState = GameState.Lobby;
        }
    }

    /// <summary>
    /// NoLobby and Offline are recorded as separate values, each set only by its own game state's
    /// Enter.
    /// </summary>
    internal class GS_NoLobbyPatch : CustomPatch
    {
        public GS_NoLobbyPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(GS_NoLobby), "Enter") { }

        public static void Invoke()
        {
            GameInfo.CurrentState = GameState.NoLobby;
        }
    }

    internal class GS_OfflinePatch : CustomPatch
    {
        public GS_OfflinePatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(GS_Offline), "Enter") { }

        public static void Invoke()
        {
            GameInfo.CurrentState = GameState.Offline;
        }
    }

    internal class GS_ReadyToStartLevelPatch : CustomPatch
    {
        public GS_ReadyToStartLevelPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(GS_ReadyToStartLevel), "Enter") { }

        public static void Invoke()
        {
            GameInfo.CurrentState = GameState.ReadyToStartLevel;
        }
    }

    /// <summary>
    /// ReadyToStopElevatorRide and StopElevatorRide are distinct values, and each is written only
    /// when its own game state is entered.
    /// </summary>
    internal class GS_ReadyToStopElevatorRidePatch : CustomPatch
    {
        public GS_ReadyToStopElevatorRidePatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(GS_ReadyToStopElevatorRide), "Enter") { }

        public static void Invoke()
        {
            GameInfo.CurrentState = GameState.ReadyToStopElevatorRide;
        }
    }

    internal class GS_SlimPatch : CustomPatch
    {
        public GS_SlimPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(GS_Slim), "Enter") { }

        public static void Invoke()
        {
            GameInfo.CurrentState = GameState.Slim;
        }
    }

    /// <summary>
    /// Startup is the only state patch here that does more than record the state.
    /// </summary>
    internal class GS_StartupPatch : CustomPatch
    {
        public GS_StartupPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(GS_Startup), "Enter") { }

        public static void Invoke()
        {
            // Set before the registrations start, so the state already reads Startup while they
            // are still pending.
            GameInfo.CurrentState = GameState.Startup;

            // now this is a marginal workaround, but we need to somehow handle injection of new class to il2cpp
            // and GS_Startup class is called constantly, always before another, so if for example 
            // our injections takes a longer time, than loading next level, i dont know ;/ 
            // there cuold be a problem

            RegisterDistributePuzzleJob();
        }

        /// <summary>
        /// Async void: control returns to the caller at the first await that does not complete at
        /// once. The Enter postfix therefore never waits for the registrations, and nothing here
        /// awaits or inspects their result.
        /// </summary>
        private async static void RegisterDistributePuzzleJob()
        {
            // Awaited one at a time, so UI_PrisonerWindow is registered only after the
            // C1ReactorPuzzle registration has completed.
            await ExtendedClassInjector.RegisterTypeInIl2CppAsync<C1ReactorPuzzle>();
            await ExtendedClassInjector.RegisterTypeInIl2CppAsync<UI_PrisonerWindow>();
        }
    }

    internal class GS_StopElevatorRidePatch : CustomPatch
    {
        public GS_StopElevatorRidePatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(GS_StopElevatorRide), "Enter") { }

        public static void Invoke()
        {
            GameInfo.CurrentState = GameState.StopElevatorRide;
        }
    }
}
