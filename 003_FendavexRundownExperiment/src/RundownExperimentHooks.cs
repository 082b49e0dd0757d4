/*
 * Connects game events to the experiment's per-level logic. Two Harmony-attributed classes react
 * to door state changes and to the first rundown page placement. The remaining internal methods
 * take game-state events or, by their __instance and bool-return shape, act as Harmony prefixes
 * and postfixes, and most of them switch on GameInfo.CurrentExpedition to reach level-specific
 * code. OnGenerating sets that value from the active expedition's tier and index, so every later
 * per-level switch depends on it having run. Progress lives in LevelProgression.Instance:
 * OnExpeditionSuccess advances the saved Data record by comparing it with LevelData.
 */
using System;

using UnityEngine;

using HarmonyLib;
using LevelGeneration;
using GameData;
using ChainedPuzzles;

using Fendavex.RundownExperiment.Patches;
using Fendavex.RundownExperiment.Utils;
using Fendavex.RundownExperiment.LightControllers;

using Gear;
using Fendavex.RundownExperiment.Levels;
using Fendavex.CustomTerminalPuzzles;
using Fendavex.RundownExperiment.TerminalPuzzles;
using Fendavex.RundownExperiment.CustomWeapons;
using Fendavex.RundownExperiment.Progression;

namespace Fendavex.RundownExperiment
{
    public static class RundownExperimentHooks
    {
        // Events
        [HarmonyPatch(typeof(LG_Door_Sync), nameof(LG_Door_Sync.OnStateChange))]
        public static class DoorInteractionHook
        {
            /// <summary>
            /// Postfix on LG_Door_Sync.OnStateChange. Only a change into Open from another status
            /// passes the check, so a resent Open state does not retrigger the effects. In A1, the
            /// Zone_0 door into the secondary layer switches every A1 light controller to its
            /// flash-in state. In E1, the Zone_1 door into the third layer starts the bad-ending
            /// coroutine.
            /// </summary>
            public static void Postfix(LG_Door_Sync __instance, pDoorState oldState, pDoorState newState)
            {
                if (WasSecurityDoorOpened(__instance, oldState, newState, out LG_SecurityDoor door))
                {
                    var zoneData = door.LinkedToZoneData;
                    // Only A1 and E1 react to door openings; every other expedition falls through
                    // the switch with no effect.
                    switch (GameInfo.CurrentExpedition)
                    {
                        case CurrentExpedition. A1:
                            if (zoneData.LocalIndex == eLocalZoneIndex.Zone_0 && door.LinksToLayerType == LG_LayerType.SecondaryLayer)
                            {
                                var controllers = LightControllerBase.GetControllers<A1LightController>();
                                for (int i = 0; i < controllers.Count; i++)
                                {
                                    A1LightController controller = controllers[i];
                                    controller.SwitchToFlashInState();
                                }
                            }
                            break;
                        // Bad ending for E1
                        case CurrentExpedition.E1:
                            if (zoneData.LocalIndex == eLocalZoneIndex.Zone_1 && door.LinksToLayerType == LG_LayerType.ThirdLayer)
                            {
                                CoroutineHandler.Add(E1Info.E1BadEnding());
                            }
                            break;

                    }
                }
            }
        }

        [HarmonyPatch(typeof(CellMenu.CM_PageRundown_New), nameof(CellMenu.CM_PageRundown_New.PlaceRundown))]
        public static class OnRundownPageLoad
        {
            private static bool initialized = false;

            /// <summary>
            /// One-time setup on the first rundown page placement. The static flag keeps later page
            /// visits from creating a second progression instance.
            /// </summary>
            public static void Postfix()
            {
                if (!initialized)
                {
                    RundownExperimentCoreMain.LogDebug("Performing handshake...");
                    RundownExperimentCoreMain.LogInfo($"Welcome prisoner #{SteamManager.LocalPlayerID}");

                    CustomWeaponManager.Initialize();

                    // Other hooks read LevelProgression.Instance without a null check, so they
                    // rely on this postfix having run before any level events arrive.
                    LevelProgression.Create();

                    initialized = true;
                }
            }
        }

        #region Static Data
        // Static Data
        internal static bool manualFail = false;
        #endregion

        #region Events
        /// <summary>
        /// Runs the current expedition's own level setup first, then light controller setup and the
        /// progression's level-enter step. Expeditions without a case here, such as E1, skip only
        /// the first part.
        /// </summary>
        public static void OnLevelLoad()
        {
            switch (GameInfo.CurrentExpedition)
            {
                case CurrentExpedition.A1:
                    {
                        A1Info.OnLevelLoad();
                    }
                    break;
                case CurrentExpedition.A2:
                    {
                        A2Info.OnLevelLoad();
                    }
                    break;
                case CurrentExpedition.B1:
                    {
                        B1Info.OnLevelLoad();
                    }
                    break;
                case CurrentExpedition.B2:
                    {
                        B2Info.OnLevelLoad();
                    }
                    break;
                case CurrentExpedition.B3:
                    {
                        B3Info.OnLevelLoad();
                    }
                    break;
            }


            LightControllerBase.InvokeSetup();
            LevelProgression.Instance.OnLevelEnter();


            // The sound plays only when A2-dependent controllers exist, the A2 generator is not
            // done, and the level is neither A1 nor C1 or later, so C-tier and later levels are
            // left out.
            if (LightControllerBase.GetControllers<A2DependentLightController>().Count > 0 && !LevelProgression.Instance.CompletedA2Generator && GameInfo.CurrentExpedition != CurrentExpedition.A1 && GameInfo.CurrentExpedition < CurrentExpedition.C1)
            {
                LightControllerBase.m_sound.Post(LightControllerBase.LIGHTS_OFF);
            }

            // Only terminals whose puzzle is a B2TerminalPuzzle get their rounds set up; other
            // puzzle types are left untouched. The count and match lines are written straight to
            // the console.
            var extendedTerminals = ExtendedTerminal.GetExtendedTerminals();
            Console.WriteLine($"> Terminals gotten: {extendedTerminals.Count}");
            for (int i = 0; i < extendedTerminals.Count; i++)
            {
                var terminal = extendedTerminals[i];
                var puzzle = terminal.Puzzle;
                if (puzzle is B2TerminalPuzzle b2)
                {
                    Console.WriteLine("> Is B2 Puzzle");
                    b2.SetupRounds();
                }
            }
        }

        private static bool WasSecurityDoorUnlocked(LG_Door_Sync doorSync, eDoorInteractionType interactionType, out LG_SecurityDoor door)
        {
            // check if absolutely unnecessary
            if (doorSync == null || (interactionType != (eDoorInteractionType)4
                && interactionType != (eDoorInteractionType)2
                && interactionType != (eDoorInteractionType)1))
            {
                door = null;
                return false;
            }

            var doorPtr = doorSync.Pointer;

            var doors = LevelGeneration.Builder.CurrentFloor.GetComponentsInChildren<LG_SecurityDoor>();
            for (int i = 0; i < doors.Length; i++)
            {
                var d = doors[i];
                if (d.m_sync.Pointer == doorPtr)
                {
                    var locks = d.m_locks;
                    bool open = false;
                    if (locks != null)
                    {
                        var puzzle = locks.ChainedPuzzleToSolve;
                        if (puzzle != null)
                        {
                            var triggerAlarmOnActivate = puzzle.Data.TriggerAlarmOnActivate;
                            open = (int)interactionType == (triggerAlarmOnActivate ? 1 : 2);
                        }
                    }

                    open = open || interactionType == (eDoorInteractionType)4;

                    door = open ? d : null;
                    return open;
                }
            }

            door = null;
            return false;
        }

        private static bool WasSecurityDoorOpened(LG_Door_Sync doorSync, eDoorInteractionType interactionType, out LG_SecurityDoor door)
        {
            // check if absolutely unnecessary
            if (doorSync == null || (interactionType != eDoorInteractionType.Open))
            {
                door = null;
                return false;
            }

            var doorPtr = doorSync.Pointer;

            var doors = LevelGeneration.Builder.CurrentFloor.GetComponentsInChildren<LG_SecurityDoor>();
            for (int i = 0; i < doors.Length; i++)
            {
                var d = doors[i];
                if (d.m_sync.Pointer == doorPtr)
                {
                    door = d;
                    return true;
                }
            }

            door = null;
            return false;
        }

        /// <summary>
        /// Finds the security door behind a sync object by comparing native IL2CPP pointers with
        /// each door's m_sync, scanning every security door on the current floor on each call. It
        /// returns false with a null door when the sync is null, the new status is not Open, the
        /// old status was already Open, or no door matches.
        /// </summary>
        private static bool WasSecurityDoorOpened(LG_Door_Sync doorSync, pDoorState oldState, pDoorState newState, out LG_SecurityDoor door)
        {
            // check if absolutely unnecessary
            if (doorSync == null || (newState.status != eDoorStatus.Open) || (oldState.status == eDoorStatus.Open))
            {
                door = null;
                return false;
            }

            var doorPtr = doorSync.Pointer;

            var doors = LevelGeneration.Builder.CurrentFloor.GetComponentsInChildren<LG_SecurityDoor>();
            for (int i = 0; i < doors.Length; i++)
            {
                var d = doors[i];
                if (d.m_sync.Pointer == doorPtr)
                {
                    door = d;
                    return true;
                }
            }

            door = null;
            return false;
        }

        internal static void OnStartup()
        {
            GameInfo.CurrentState = GameState.Startup;
        }
        internal static void OnOffline()
        {
            GameInfo.CurrentState = GameState.Offline;
        }
        /// <summary>
        /// Resets manualFail so that a failure forced through CheckExpeditionFailed does not carry
        /// into the next expedition.
        /// </summary>
        internal static void OnExpeditionFail()
        {
            GameInfo.CurrentState = GameState.ExpeditionFail;
            manualFail = false;
        }
        /// <summary>
        /// Advances the saved record (Data) by at most one step per success, using what LevelData
        /// reached, and saves only when a value changes. For A1: saved NotCompleted with LevelData
        /// CompletedUplink gives GotDrugs; saved NotCompleted with any other LevelData value gives
        /// CompletedUplink; saved CompletedUplink moves to GotDrugs only when LevelData is also
        /// CompletedUplink; GotDrugs is left alone.
        /// </summary>
        internal static void OnExpeditionSuccess()
        {
            GameInfo.CurrentState = GameState.ExpeditionSuccess;

            var data = LevelProgression.Instance.Data;

            switch (GameInfo.CurrentExpedition)
            {
                case CurrentExpedition.A1:
                    if (data.a1 == LevelProgression.A1State.NotCompleted)
                    {
                        if (LevelProgression.Instance.LevelData.a1 == LevelProgression.A1State.CompletedUplink)
                        {
                            data.a1 = LevelProgression.A1State.GotDrugs;
                            data.Save();
                        }
                        else
                        {
                            data.a1 = LevelProgression.A1State.CompletedUplink;
                            data.Save();
                        }
                    }
                    else if (data.a1 == LevelProgression.A1State.CompletedUplink)
                    {
                        if (LevelProgression.Instance.LevelData.a1 == LevelProgression.A1State.CompletedUplink)
                        {
                            data.a1 = LevelProgression.A1State.GotDrugs;
                            data.Save();
                        }
                    }
                    break;
                // A2 and B1 have a single step: a success moves NotCompleted to the finished
                // state, and later successes change nothing.
                case CurrentExpedition.A2:
                    if (data.a2 == LevelProgression.A2State.NotCompleted)
                    {
                        data.a2 = LevelProgression.A2State.PoweredGeneratorCluster;
                        data.Save();
                    }
                    break;
                case CurrentExpedition.B1:
                    if (data.b1 == LevelProgression.B1State.NotCompleted)
                    {
                        data.b1 = LevelProgression.B1State.OverclockedFogSystems;
                        data.Save();
                    }
                    break;
                // Unlike A1, saved NotCompleted needs LevelData GotCells to reach
                // DisabledLockdown, or LevelData NotCompleted to reach GotCells; any other
                // LevelData value leaves the record untouched. Saved GotCells moves on only when
                // LevelData is GotCells.
                case CurrentExpedition.B2:
                    if (data.b2 == LevelProgression.B2State.NotCompleted)
                    {
                        if (LevelProgression.Instance.LevelData.b2 == LevelProgression.B2State.GotCells)
                        {
                            data.b2 = LevelProgression.B2State.DisabledLockdown;
                            data.Save();
                        }
                        else if (LevelProgression.Instance.LevelData.b2 == LevelProgression.B2State.NotCompleted)
                        {
                            data.b2 = LevelProgression.B2State.GotCells;
                            data.Save();
                        }
                    }
                    else if (data.b2 == LevelProgression.B2State.GotCells)
                    {
                        if (LevelProgression.Instance.LevelData.b2 == LevelProgression.B2State.GotCells)
                        {
                            data.b2 = LevelProgression.B2State.DisabledLockdown;
                            data.Save();
                        }
                    }
                    break;
                case CurrentExpedition.B3:
                    // B3 moves NotCompleted to GatheredLogs to CompletedBossFight, as B2 does.
                    if (data.b3 == LevelProgression.B3State.NotCompleted)
                    {
                        if (LevelProgression.Instance.LevelData.b3 == LevelProgression.B3State.GatheredLogs)
                        {
                            data.b3 = LevelProgression.B3State.CompletedBossFight;
                            data.Save();
                        }
                        else
                        {
                            data.b3 = LevelProgression.B3State.GatheredLogs;
                            data.Save();
                        }
                    }
                    else if (data.b3 == LevelProgression.B3State.GatheredLogs)
                    {
                        if (LevelProgression.Instance.LevelData.b3 == LevelProgression.B3State.GatheredLogs)
                        {
                            data.b3 = LevelProgression.B3State.CompletedBossFight;
                            data.Save();
                        }
                    }
                    break;
            }
        }
        internal static void OnInLevel()
        {
            GameInfo.CurrentState = GameState.InLevel;
        }
        /// <summary>
        /// If the after-level event arrives while the state is still Generating, it is recorded as
        /// InLevelLate instead of AfterLevel.
        /// </summary>
        internal static void OnInAfterLevel()
        {
            if (GameInfo.CurrentState == GameState.Generating)
                GameInfo.CurrentState = GameState.InLevelLate;
            else
                GameInfo.CurrentState = GameState.AfterLevel;
        }

        internal static void OnGenerating()
        {
            GameInfo.CurrentState = GameState.Generating;

            pActiveExpedition expDat = RundownManager.GetActiveExpeditionData();
            // A tier outside A to E leaves CurrentExpedition at whatever value it held before.
            switch (expDat.tier)
            {
                case eRundownTier.TierA:
                    // Maps tier plus index onto one enum, counted from the tier's first level: tier
                    // B index 2 gives B3. Tiers with more expeditions than the gap to the next
                    // tier's first level would overlap it.
                    GameInfo.CurrentExpedition = CurrentExpedition.A1 + expDat.expeditionIndex;
                    break;
                case eRundownTier.TierB:
                    GameInfo.CurrentExpedition = CurrentExpedition.B1 + expDat.expeditionIndex;
                    break;
                case eRundownTier.TierC:
                    GameInfo.CurrentExpedition = CurrentExpedition.C1 + expDat.expeditionIndex;
                    break;
                case eRundownTier.TierD:
                    GameInfo.CurrentExpedition = CurrentExpedition.D1 + expDat.expeditionIndex;
                    break;
                case eRundownTier.TierE:
                    GameInfo.CurrentExpedition = CurrentExpedition.E1 + expDat.expeditionIndex;
                    break;
            }

            // Called after CurrentExpedition is set, so the progression sees the expedition that
            // is being generated.
            LevelProgression.Instance.OnLevelGenerate();
        }

        /// <summary>
        /// Records the phase, then forwards to the progression's stop-elevator step.
        /// </summary>
        internal static void OnReadyToStopElevatorRide()
        {
            GameInfo.CurrentState = GameState.ReadyToStopElevatorRide;

            LevelProgression.Instance.OnStopElevatorRide();
        }
        /// <summary>
        /// Resets per-level state on return to the lobby, in this order: the light controller list,
        /// the weapon manager, then the progression.
        /// </summary>
        internal static void OnEnterLobby()
        {
            GameInfo.CurrentState = GameState.Lobby;

            LightControllerBase.ClearList();

            CustomWeaponManager.OnLobbyEnter();

            LevelProgression.Instance.OnLobbyEnter();
        }
        #endregion

        #region Patches
        /// <summary>
        /// Prefix-shaped: returning false skips the original cargo setup. In B1 without the B2
        /// cells, the cage is hidden and nothing is placed in it. With the cells and the A1 drugs,
        /// the cargo list is replaced by a single big pickup spawned at the cargo align point, in
        /// the elevator area's node, set up with a random seed and the fixed value 131. Every other
        /// case re-enables the cage and lets the original run.
        /// </summary>
        internal static bool PreventObjectivesFromSpawning(ElevatorCargoCage __instance)
        {
            if (GameInfo.CurrentExpedition == CurrentExpedition.B1)
            {
                if (!LevelProgression.Instance.RetrievedB2Cells)
                {
                    Console.WriteLine("Cells not collected");
                    __instance.gameObject.SetActive(false);
                    return false;
                }
                else if (LevelProgression.Instance.RetrievedA1Drugs)
                {
                    Console.WriteLine($"> A1 Drugs");
                    __instance.gameObject.SetActive(true);
                    __instance.m_itemsToMoveToCargo = new Transform[1];

                    var drugs = LG_PickupItem.SpawnGenericPickupItem(ElevatorShaftLanding.CargoAlign);
                    drugs.SpawnNode = LevelGeneration.Builder.GetElevatorArea().m_courseNode;
                    drugs.SetupAsBigPickupItem(UnityEngine.Random.Range(0, int.MaxValue), 131, false);

                    __instance.m_itemsToMoveToCargo[0] = drugs.transform;

                    return false;
                }
            }
            Console.WriteLine($"> Normal stuff");
            __instance.gameObject.SetActive(true);
            return true;
        }

        /// <summary>
        /// Blocks the original only in B1 while the B2 cells have not been retrieved, the same
        /// condition that hides the cargo cage above. Every other level runs it.
        /// </summary>
        internal static bool PreventArmExtension()
        {
            if (GameInfo.CurrentExpedition == CurrentExpedition.B1)
            {
                if (!LevelProgression.Instance.RetrievedB2Cells) return false;
            }

            return true;
        }

        /// <summary>
        /// Only A2 and B1 react to generator changes; the new state and isDropinState are passed
        /// through unchanged and the old state is not used.
        /// </summary>
        internal static void OnPowerGeneratorStateChange(LG_PowerGenerator_Core __instance, LevelGeneration.pPowerGeneratorState oldState, LevelGeneration.pPowerGeneratorState newState, bool isDropinState)
        {
            switch (GameInfo.CurrentExpedition)
            {
                case CurrentExpedition.A2:
                    A2Info.OnGeneratorStatusChanged(__instance, newState, isDropinState);
                    break;
                case CurrentExpedition.B1:
                    B1Info.OnGeneratorStatusChanged(__instance, newState, isDropinState);
                    break;
            }
        }
        /// <summary>
        /// Each case compares the new status with the old one, so its reaction fires once on the
        /// change rather than on every resend of the same state.
        /// </summary>
        internal static void OnWardenObjectiveStateChange(pWardenObjectiveState oldState, pWardenObjectiveState newState)
        {
            switch (GameInfo.CurrentExpedition)
            {
                case CurrentExpedition.A1:
                    if (newState.second_status != oldState.second_status)
                    {
                        if (newState.second_status == eWardenObjectiveStatus.WardenObjectiveItemSolved)
                        {
                            // Reports a solved main-layer objective item when the secondary one is
                            // solved. It then turns every A1 light off, plays the lights-off sound
                            // and opens two security doors looked up by layer and zone pair. The
                            // null-conditional calls skip any door that is not found.
                            WardenObjectiveManager.OnLocalPlayerSolvedObjectiveItem(LG_LayerType.MainLayer, null);

                            var controllers = LightControllerBase.GetControllers<A1LightController>();
                            for (int i = 0; i < controllers.Count; i++)
                            {
                                A1LightController controller = controllers[i];
                                controller.SwitchToTurnOffState();
                            }

                            LightControllerBase.m_sound.Post(LightControllerBase.LIGHTS_OFF);

                            var door1 = LevelProgression.GetSecurityDoor(LG_LayerType.MainLayer, eLocalZoneIndex.Zone_7, eLocalZoneIndex.Zone_3);
                            door1?.m_sync?.AttemptDoorInteraction(eDoorInteractionType.Open, 0f, 0f, default(Vector3), null);
                            var door2 = LevelProgression.GetSecurityDoor(LG_LayerType.MainLayer, eLocalZoneIndex.Zone_3, eLocalZoneIndex.Zone_1);
                            door2?.m_sync?.AttemptDoorInteraction(eDoorInteractionType.Open, 0f, 0f, default(Vector3), null);
                        }
                    }
                    break;
                case CurrentExpedition.A2:
                    if (newState.main_status == eWardenObjectiveStatus.WardenObjectiveItemSolved && newState.main_status != oldState.main_status)
                    {
                        A2Info.OnWardenObjectiveCompleted();
                    }
                    break;
                case CurrentExpedition.B1:
                    break;
                case CurrentExpedition.B2:
                    // B2 only reports the main-layer item when its secondary objective becomes
                    // solved, without the light or door effects of A1.
                    if (newState.second_status != oldState.second_status)
                    {
                        if (newState.second_status == eWardenObjectiveStatus.WardenObjectiveItemSolved)
                        {
                            WardenObjectiveManager.OnLocalPlayerSolvedObjectiveItem(LG_LayerType.MainLayer, null);
                        }
                    }
                    break;
                case CurrentExpedition.E1:
                    if (newState.second_status != oldState.second_status)
                    {
                        // In E1, solving the secondary objective stops the alarms.
                        if (newState.second_status == eWardenObjectiveStatus.WardenObjectiveItemSolved)
                            WardenObjectiveManager.StopAlarms();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs only for the weapon with persistent id 160. Every collider within 10 units of the
        /// owner's eyes is checked. A live enemy is tagged only if a ray from the eyes toward its
        /// eyes, up to 100 units, first hits a collider of that same enemy, so enemies behind cover
        /// are skipped. An enemy with several colliders in the sphere can be raycast and tagged
        /// more than once.
        /// </summary>
        internal static void TagMeleeSwing(MWS_Push __instance)
        {
            if (__instance.m_weapon.ItemDataBlock.persistentID == 160)
            {
                var position = __instance.m_weapon.Owner.EyePosition;
                var hitsOnBack = Physics.OverlapSphere(position, 10.0f, LayerManager.MASK_BULLETWEAPON_RAY);
                for (int i = 0; i < hitsOnBack.Length; i++)
                {
                    var hit = hitsOnBack[i];
                    // The agent may sit on the collider's own object, below it or above it, so the
                    // object and its children are searched before its parents.
                    Enemies.EnemyAgent agent = hit.GetComponentInChildren<Enemies.EnemyAgent>() ?? hit.GetComponentInParent<Enemies.EnemyAgent>();
                    if (agent != null && agent.Alive)
                    {
                        if (Physics.Raycast(position, (agent.EyePosition - position).normalized, out RaycastHit closeHit, 100f, LayerManager.MASK_BULLETWEAPON_RAY))
                        {
                            var go = closeHit.collider.gameObject;
                            var hitEnemy = go.GetComponentInChildren<Enemies.EnemyAgent>() ?? go.GetComponentInParent<Enemies.EnemyAgent>();
                            if (hitEnemy != null)
                            {
                                if (hitEnemy.GlobalID == agent.GlobalID)
                                {
                                    ToolSyncManager.WantToTagEnemy(hitEnemy);
                                }
                            }
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Uses the same weapon check as the swing. The ColliderMaterial's damageable is preferred,
        /// with the hit object's own IDamageable as the fallback. The tag is applied only if the
        /// base agent casts to an EnemyAgent, so other damageable objects are ignored.
        /// </summary>
        internal static void DoAttackDamage(MeleeWeaponFirstPerson __instance, MeleeWeaponDamageData data)
        {
            if (__instance.ItemDataBlock.persistentID == 160)
            {
                IDamageable damageable = null;
                var colliderMat = data.damageGO.GetComponent<ColliderMaterial>();
                if (colliderMat != null)
                    damageable = colliderMat.Damageable;

                damageable ??= data.damageGO.GetComponent<IDamageable>();

                var agent = damageable?.GetBaseAgent();

                if (agent != null)
                {
                    var cast = agent.TryCast<Enemies.EnemyAgent>();
                    if (cast != null)
                    {
                        ToolSyncManager.WantToTagEnemy(cast);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the attack-hit state's exit: after the optional debug log it zeroes the gear
        /// part holder's local rotation, then returns false so the original exit is skipped.
        /// </summary>
        internal static bool AntiMeleeBuff(MWS_AttackHit __instance)
        {
            if (__instance.m_weapon.DEBUG_ENABLED)
                Debug.Log("MeleeWeaponFirstPerson.MWS_AttackHit Exit");
            __instance.m_weapon.GearPartHolder.transform.localEulerAngles = Vector3.zero;
            return false;
        }

        /// <summary>
        /// While manualFail is set, forces the failure check's result to true and skips the
        /// original; otherwise the original decides. OnExpeditionFail clears the flag.
        /// </summary>
        internal static bool CheckExpeditionFailed(ref bool __result)
        {
            if (manualFail)
            {
                __result = true;
                return false;
            }
            return true;
        }
        #endregion
    }
}
