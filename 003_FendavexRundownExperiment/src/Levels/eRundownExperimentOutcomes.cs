/*
 * Holds per-level scripting, with one static class per level, each offering an OnLevelLoad entry
 * point plus handlers for generator and objective events. Load handlers read flags from
 * LevelProgression.Instance to choose which security doors to unlock, set up the level's light
 * controller list, and start timed sequences through CoroutineHandler. Door unlocks and noise
 * events are mostly gated on SNet.IsMaster, while fog blends, sounds, light states and warden
 * intel text run on every client. Generator handlers keep static counts between calls, and each
 * level that counts generators resets them in its OnLevelLoad.
 */
using Enemies;
using GameData;
using LevelGeneration;
using SNetwork;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnhollowerBaseLib;
using UnityEngine;

namespace Fendavex.RundownExperiment.Levels
{
    public static class A1Info
    {
        // Fields
        private static float transitionTime = 5f;
        /// <summary>
        /// Shared with the loop below, it rises by Clock.Delta / transitionTime each frame, so with
        /// transitionTime 5 it reaches 1 after about five seconds whatever the frame rate.
        /// </summary>
        private static float currentFogBlend;
        private static bool transDone = true;

        // Methods
        private static IEnumerator B1CompleteRoutine()
        {
            // The target fog is set once here; the loop below moves the blend toward it from 0.
            FogSettingsDataBlock fog = GameDataBlockBase<FogSettingsDataBlock>.GetBlock(72u);
            LocalPlayerAgentSettings.Current.SetTargetFogSettings(fog);
            currentFogBlend = 0f;
            while (currentFogBlend < 1f)
            {
                currentFogBlend += Clock.Delta * (1f / transitionTime);
                LocalPlayerAgentSettings.Current.UpdateBlendTowardsTargetFogSetting(currentFogBlend, true);
                yield return null;
            }
            if (!transDone)
            {
                transDone = true;
                Console.WriteLine("Transition done");
            }
        }

        public static void OnLevelLoad()
        {
            // The fixed-fog blend starts on every client, before the master check, because it
            // drives the local player's fog settings.
            if (RundownExperiment.Progression.LevelProgression.Instance.FixedFogB1)
            {
                RundownExperiment.Utils.CoroutineHandler.Add(B1CompleteRoutine());
            }

            var levelProgression = RundownExperiment.Progression.LevelProgression.Instance;

            // Only the master unlocks doors: one door is always unlocked, and RetrievedB3Logs
            // picks exactly one of two more.
            if (SNet.IsMaster)
            {
                RundownExperiment.Progression.LevelProgression.UnlockSecurityDoor
                    (
                        RundownExperiment.Progression.LevelProgression.GetSecurityDoor(LG_LayerType.MainLayer, eLocalZoneIndex.Zone_1, eLocalZoneIndex.Zone_0)
                    );

                if (levelProgression.RetrievedB3Logs)
                {
                    Console.WriteLine("> Disabled b3 lockdown");

                    RundownExperiment.Progression.LevelProgression.UnlockSecurityDoor
                    (
                        RundownExperiment.Progression.LevelProgression.GetSecurityDoor(LG_LayerType.SecondaryLayer, eLocalZoneIndex.Zone_0, eLocalZoneIndex.Zone_0)
                    );
                }

                else
                {
                    Console.WriteLine("> Didn't disable b2 lockdown");

                    RundownExperiment.Progression.LevelProgression.UnlockSecurityDoor
                    (
                        RundownExperiment.Progression.LevelProgression.GetSecurityDoor(LG_LayerType.MainLayer, eLocalZoneIndex.Zone_3, eLocalZoneIndex.Zone_1)
                    );
                }
            }

            RundownExperiment.LightControllers.LightControllerBase.InitializeList<RundownExperiment.LightControllers.A1LightController>();
        }
    }

    public static class A2Info
    {
        // Fields
        public static LG_PowerGeneratorCluster cluster;
        /// <summary>
        /// Counts Powered notifications for cluster generators; OnGeneratorPowered compares this
        /// count against maxCells / 2.
        /// </summary>
        public static int cellsPowered;
        public static int maxCells;

        // Methods
        public static void OnLevelLoad()
        {
            // Only the first cluster found is tracked. With none, both counts stay 0, and
            // OnGeneratorPowered skips its door and text logic because maxCells is not above 0.
            cluster = UnityEngine.Object.FindObjectOfType<LG_PowerGeneratorCluster>();

            if (cluster != null)
            {
                // maxCells is the cluster's generator count, fixed at load.
                maxCells = cluster.m_generators.Count;
                cellsPowered = 0;
                // Generators already Powered at load are counted through OnGeneratorPowered with
                // isDropIn true, so they can trigger the half-way door closing on the master but
                // never the intel text.
                foreach (LG_PowerGenerator_Core generator in cluster.m_generators)
                {
                    if (generator.m_stateReplicator.State.status == ePowerGeneratorStatus.Powered)
                    {
                        OnGeneratorPowered(true);
                    }
                }
            }
            else
            {
                maxCells = 0;
                cellsPowered = 0;
            }

            RundownExperiment.LightControllers.LightControllerBase.InitializeList<RundownExperiment.LightControllers.A2LightController>();
        }

        private static IEnumerator DisplayWardenIntelText()
        {
            // Waits 10 seconds after the half-way point before showing the power-restored message;
            // a null Intel skips the message.
            yield return new WaitForSeconds(10);

            var intel = RundownExperiment.Progression.LevelProgression.Intel;

            if (intel != null)
            {
                intel.SetWardenObjectiveText("> msgCat::Obj.Info\r\n>\r\n<size=200%><color=red>Power restored to <color=orange>ZONE_25</color> and <color=orange>ZONE_26</color></color></size>");
                intel.SetVisible(true, 10);
            }
        }

        public static void OnGeneratorStatusChanged(LG_PowerGenerator_Core generator, pPowerGeneratorState newState, bool isDropinState)
        {
            if (cluster != null)
            {
                if (newState.status == ePowerGeneratorStatus.Powered)
                {
                    // Matches by identity against each cluster generator, and each Powered
                    // notification for a match adds one count, with no check for a generator
                    // reported twice.
                    for (int i = 0; i < cluster.m_generators.Length; i++)
                    {
                        if (generator == cluster.m_generators[i])
                        {
                            OnGeneratorPowered(isDropinState);

                        }
                    }
                }
            }
        }

        public static void OnWardenObjectiveCompleted()
        {
            // Opens every security door on the floor that is linked to Zone_7; unlike the half-way
            // door logic, this runs without a master check.
            Il2CppArrayBase<LG_SecurityDoor> doors = LevelGeneration.Builder.CurrentFloor.GetComponentsInChildren<LG_SecurityDoor>();
            for (int i = 0; i < doors.Length; i++)
            {
                LG_SecurityDoor door = doors[i];
                ExpeditionZoneData linkedToZoneData = door.LinkedToZoneData;
                if (linkedToZoneData.LocalIndex == eLocalZoneIndex.Zone_7)
                {
                    door.m_sync.AttemptDoorInteraction(eDoorInteractionType.Open);
                }
            }

            RundownExperiment.LightControllers.A2LightController.OnWardenObjectiveCompleted();
        }

        public static void OnGeneratorPowered(bool isDropIn = false)
        {
            cellsPowered++;

            var localPlayer = Player.PlayerManager.GetLocalPlayerAgent();

            if (maxCells > 0 && localPlayer != null)
            {
                // This is integer division: 4 cells need 2, 5 cells need 2, and 1 cell needs 0,
                // which cellsPowered can never equal after its increment. The == test fires once,
                // on the exact crossing.
                int cellsRequiredToOpenDoors = maxCells / 2;

                if (cellsPowered == cellsRequiredToOpenDoors)
                {
                    // Closing the Zone_5 and Zone_6 doors is master-only, while the intel text
                    // below shows on any client unless the call is a drop-in.
                    if (localPlayer.Owner.IsMaster)
                    {
                        Il2CppArrayBase<LG_SecurityDoor> doors = LevelGeneration.Builder.CurrentFloor.GetComponentsInChildren<LG_SecurityDoor>();
                        for (int i = 0; i < doors.Length; i++)
                        {
                            LG_SecurityDoor door = doors[i];
                            ExpeditionZoneData linkedToZoneData = door.LinkedToZoneData;
                            if (linkedToZoneData.LocalIndex == eLocalZoneIndex.Zone_5 || linkedToZoneData.LocalIndex == eLocalZoneIndex.Zone_6)
                            {
                                door.m_sync.AttemptDoorInteraction(eDoorInteractionType.Close);
                            }
                        }
                    }

                    if(isDropIn == false)
                    {
                        RundownExperiment.Utils.CoroutineHandler.Add(DisplayWardenIntelText());
                    }
                }
            }

            // The light controller is told of every power-up, even when there is no cluster or no
            // local player.
            RundownExperiment.LightControllers.A2LightController.OnGeneratorPowered(isDropIn);
        }
    }

    public static class B1Info
    {
        /// <summary>
        /// Only warden objective generators are tracked, and the list is cleared on each load so a
        /// new level starts empty.
        /// </summary>
        public static List<LG_PowerGenerator_Core> generators = new List<LG_PowerGenerator_Core>();
        /// <summary>
        /// Base fog block ID; with n generators powered, block defaultFogID + n is selected.
        /// </summary>
        private static uint defaultFogID;
        private static float transitionTime = 5f;
        /// <summary>
        /// Count from the last TotalGensPowered read, used to tell whether a Powered event changed
        /// the total.
        /// </summary>
        private static int oldGenCountPowered;
        private static float currentFogBlend;
        private static bool transDone = true;

        public static void OnLevelLoad()
        {
            generators.Clear();
            oldGenCountPowered = 0;

            Il2CppArrayBase<LG_PowerGenerator_Core> powerGens = UnityEngine.Object.FindObjectsOfType<LG_PowerGenerator_Core>();
            for (int i = 0; i < powerGens.Length; i++)
            {
                LG_PowerGenerator_Core cell = powerGens[i];
                if (cell.m_isWardenObjective)
                {
                    generators.Add(cell);
                }
            }

            // Taken from the first TierB expedition of the rundown named by the game setup block,
            // so the fog steps are counted from that expedition's fog.
            defaultFogID = GameDataBlockBase<RundownDataBlock>.GetBlock(GameDataBlockBase<GameSetupDataBlock>.GetBlock(1u).RundownIdToLoad).TierB[0].Expedition.FogSettings;

            RundownExperiment.LightControllers.LightControllerBase.InitializeList<RundownExperiment.LightControllers.B1LightController>();

            // Master only: RetrievedA1Drugs picks which of two security doors is unlocked.
            if (RundownExperiment.Progression.LevelProgression.Instance.RetrievedA1Drugs)
            {
                if (SNet.IsMaster)
                {
                    RundownExperiment.Progression.LevelProgression.UnlockSecurityDoor
                    (
                        RundownExperiment.Progression.LevelProgression.GetSecurityDoor(LG_LayerType.SecondaryLayer, eLocalZoneIndex.Zone_0, eLocalZoneIndex.Zone_0)
                    );
                }
            }

            else
            {
                if (SNet.IsMaster)
                {
                    RundownExperiment.Progression.LevelProgression.UnlockSecurityDoor
                    (
                        RundownExperiment.Progression.LevelProgression.GetSecurityDoor(LG_LayerType.MainLayer, eLocalZoneIndex.Zone_3, eLocalZoneIndex.Zone_1)
                    );
                }
            }
        }

        /// <summary>
        /// Recounts from each tracked generator's replicated state rather than from event counts,
        /// and as a side effect overwrites oldGenCountPowered, so callers must read the old value
        /// first.
        /// </summary>
        public static int TotalGensPowered
        {
            get
            {
                Console.WriteLine($"> Getting total generators powered...");
                int gensPowered = 0;
                for (int i = 0; i < generators.Count; i++)
                {
                    LG_PowerGenerator_Core cell = generators[i];
                    if (cell.m_stateReplicator.State.status == ePowerGeneratorStatus.Powered)
                    {
                        Console.WriteLine($"GENERATOR_{cell.m_serialNumber} IS POWERED");
                        gensPowered++;
                    }
                }
                Console.WriteLine($"Old gen powered count: {oldGenCountPowered}");
                Console.WriteLine($"Current powered count: {gensPowered}");
                oldGenCountPowered = gensPowered;

                return gensPowered;
            }
        }

        private static IEnumerator FogTransitionCoroutine()
        {

            // The blend is shared static state, so resetting it to 0 from OnGeneratorStatusChanged
            // restarts this same loop toward the new target fog.
            while (currentFogBlend < 1f)
            {
                currentFogBlend += Clock.Delta * (1f / transitionTime);
                LocalPlayerAgentSettings.Current.UpdateBlendTowardsTargetFogSetting(currentFogBlend, true);
                yield return null;
            }
            if (!transDone)
            {
                // Marking the transition finished lets the next fog change start a new coroutine.
                transDone = true;
                Console.WriteLine($"Transition done");
            }
        }

        private static IEnumerator TwoCellsInsertedEventSequence()
        {
            // Timed sequence for the second cell: lights off at once, a sound after 2 s, the
            // master opens a door 5 s later, and 2 s after that knocking, a warning and a noise at
            // one enemy.
            var controllers = LightControllers.LightControllerBase.GetControllers<LightControllers.B1LightController>();

            for (int i = 0; i < controllers.Count; i++)
            {
                controllers[i].SwitchToTurnOffState();
            }

            RundownExperiment.LightControllers.LightControllerBase.m_sound.Post(RundownExperiment.LightControllers.LightControllerBase.LIGHTS_OFF);

            yield return new WaitForSeconds(2f);

            RundownExperiment.LightControllers.LightControllerBase.m_sound.Post(2134610730U);

            yield return new WaitForSeconds(5f);

            if (SNet.IsMaster)
            {
                var woodDoor = RundownExperiment.Progression.LevelProgression.GetSecurityDoor(LG_LayerType.MainLayer, eLocalZoneIndex.Zone_6, eLocalZoneIndex.Zone_1);
                // A null result skips the open.
                if (woodDoor != null)
                {
                    woodDoor.m_sync.AttemptDoorInteraction(eDoorInteractionType.Open);
                }
            }

            yield return new WaitForSeconds(2f);

            RundownExperiment.LightControllers.LightControllerBase.m_sound.Post(AK.EVENTS.R4_KNOCKING);

            RundownExperiment.Progression.LevelProgression.Intel.SetWardenObjectiveText("> msgCat::Obj.Warning\r\n>\r\n<size=200%><color=orange>WARNING: HOSTILE BIOMASS DETECTED</color></size>");
            RundownExperiment.Progression.LevelProgression.Intel.SetVisible(true, 10);

            if (SNet.IsMaster)
            {
                Il2CppArrayBase<EnemyAgent> enemies = UnityEngine.Object.FindObjectsOfType<EnemyAgent>();
                for (int i = 0; i < enemies.Count; i++)
                {
                    EnemyAgent enemy = enemies[i];
                    // Only the first enemy with this persistent ID gets the noise, because break
                    // ends the search, unlike the loop in E1BadEnding.
                    if (enemy.EnemyData.persistentID == 58)
                    {
                        Console.WriteLine("FOUND BOSS!");

                        NM_NoiseData noiseData = new NM_NoiseData
                        {
                            noiseMaker = null,
                            position = enemy.Position,
                            radiusMin = 0f,
                            radiusMax = 100f,
                            yScale = 1f,
                            node = enemy.CourseNode,
                            type = NM_NoiseType.Detectable,
                            includeToNeightbourAreas = true,
                            raycastFirstNode = false
                        };

                        NoiseManager.MakeNoise(noiseData);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only to changes to Powered, so losing power neither reverts the fog nor undoes
        /// events.
        /// </summary>
        public static void OnGeneratorStatusChanged(LG_PowerGenerator_Core generator, pPowerGeneratorState newState, bool isDropinState)
        {
            if (newState.status == ePowerGeneratorStatus.Powered)
            {
                Console.WriteLine($"> Generator powered");
                // The old count is saved before TotalGensPowered overwrites it. Example: when the
                // second cell is powered, oldValue is 1 and gensPowered is 2, so the fog moves to
                // defaultFogID + 2 and the two-cell sequence starts.
                int oldValue = oldGenCountPowered;
                int gensPowered = TotalGensPowered;
                // With isDropinState, the state for the current count is reapplied even when the
                // count did not change, which can rerun the one- and two-cell events.
                if (gensPowered != oldValue || isDropinState)
                {
                    uint targetFogId = defaultFogID + (uint)gensPowered;

                    if (targetFogId != 0)
                    {
                        Console.WriteLine("Changing fog settings...");
                        LocalPlayerAgentSettings.Current.SetTargetFogSettings(GameDataBlockBase<FogSettingsDataBlock>.GetBlock(targetFogId));
                        // wasDone records whether the last transition had finished; if one is still
                        // running, resetting the blend to 0 restarts it instead of starting a
                        // second coroutine.
                        var wasDone = transDone;
                        currentFogBlend = 0f;
                        transDone = false;
                        if (wasDone == true)
                        {
                            RundownExperiment.Utils.CoroutineHandler.Add(FogTransitionCoroutine());
                        }
                    }

                    // Only counts of exactly 1 and 2 have events; higher counts only step the fog.
                    if(gensPowered == 1)
                    {
                        var controllers = LightControllers.LightControllerBase.GetControllers<LightControllers.B1LightController>();

                        for(int i = 0; i < controllers.Count; i++)
                        {
                            controllers[i].SwitchToDimInState();
                        }

                        RundownExperiment.Progression.LevelProgression.Intel.SetWardenObjectiveText("> msgCat::Obj.Notice\r\n>\r\n<size=200%><color=orange>NOTICE: HOSTILE BIOMASS NEAR SECTOR</color></size>");
                        RundownExperiment.Progression.LevelProgression.Intel.SetVisible(true, 10);
                        
                    }

                    if (gensPowered == 2)
                    {
                        RundownExperiment.Utils.CoroutineHandler.Add(TwoCellsInsertedEventSequence());
                    }
                }
            }
        }
    }

    public static class B2Info
    {
        public static void OnLevelLoad()
        {
            var levelProgression = RundownExperiment.Progression.LevelProgression.Instance;
            if (SNet.IsMaster)
            {
                // Master only: the main-layer door needs both RetrievedB2Cells and FixedFogB1, and
                // if either is missing the secondary-layer door is unlocked instead.
                if (levelProgression.RetrievedB2Cells && levelProgression.FixedFogB1)
                {
                    RundownExperiment.Progression.LevelProgression.UnlockSecurityDoor
                    (
                        RundownExperiment.Progression.LevelProgression.GetSecurityDoor(LG_LayerType.MainLayer, eLocalZoneIndex.Zone_2, eLocalZoneIndex.Zone_1)
                    );
                }
                else
                {
                    RundownExperiment.Progression.LevelProgression.UnlockSecurityDoor
                    (
                        RundownExperiment.Progression.LevelProgression.GetSecurityDoor(LG_LayerType.SecondaryLayer, eLocalZoneIndex.Zone_0, eLocalZoneIndex.Zone_0)
                    );
                }
            }

            RundownExperiment.LightControllers.LightControllerBase.InitializeList<RundownExperiment.LightControllers.B2LightController>();
        }
    }

    public static class B3Info
    {
        /// <summary>
        /// Weak doors toggled by DoorOpeningRoutineLoop; the list is filled only on the master and
        /// cleared on each load.
        /// </summary>
        private static List<LG_WeakDoor> doors = new List<LG_WeakDoor>();

        private static IEnumerator B3ObjectiveSequence()
        {
            // The global lights-off sound plays only when the A2 generator objective was not
            // completed.
            if (RundownExperiment.Progression.LevelProgression.Instance.CompletedA2Generator != true)
            {
                RundownExperiment.LightControllers.LightControllerBase.m_sound.Post(AK.EVENTS.LIGHTS_OFF_GLOBAL);
            }
            // Timeline: 10 s until the A2 result text, 15 s more until the lockdown result, and if
            // the lockdown is lifted, another 15 s until the upload hint.
            yield return new WaitForSeconds(10);

            // This sequence reads the intel panel from GuiManager.PlayerLayer rather than from
            // LevelProgression.Intel.
            var intel = GuiManager.PlayerLayer.m_wardenIntel;

            intel.SetWardenObjectiveText
            (
                RundownExperiment.Progression.LevelProgression.Instance.CompletedA2Generator ? RundownExperiment.Progression.LevelProgression.A2_COMPLETED : RundownExperiment.Progression.LevelProgression.A2_NOTCOMPLETED
            );

            intel.SetVisible(true, 10);
            yield return new WaitForSeconds(15);

            // DisabledB2Lockdown decides between opening the sector and showing the lockdown
            // error; the messages show on every client, but door work happens only on the master.
            if (RundownExperiment.Progression.LevelProgression.Instance.DisabledB2Lockdown == true)
            {
                if (SNet.IsMaster)
                {
                    RundownExperiment.Progression.LevelProgression.UnlockSecurityDoor
                    (
                        RundownExperiment.Progression.LevelProgression.GetSecurityDoor(LG_LayerType.MainLayer, eLocalZoneIndex.Zone_1, eLocalZoneIndex.Zone_0)
                    );

                    var weakDoors = UnityEngine.Object.FindObjectsOfType<LG_WeakDoor>();
                    for (int i = 0; i < weakDoors.Length; i++) doors.Add(weakDoors[i]);

                    // The loop starts only on the master, after the door list is filled.
                    RundownExperiment.Utils.CoroutineHandler.Add(DoorOpeningRoutineLoop());
                }
                intel.SetWardenObjectiveText("> msgCat::Obj.Info\r\n>\r\n<size=200%><color=red>Lockdown in sector disengaged - Proceed with main objective</color></size>");
                intel.SetVisible(true, 10);
                yield return new WaitForSeconds(15);
                intel.SetWardenObjectiveText("> msgCat::Obj.Info\r\n>\r\n<size=200%><color=red>If a log file's test results cannot be displayed, upload it using <color=orange>UPLOAD</color></color></size>");
                intel.SetVisible(true, 10);
            }
            else
            {
                intel.SetWardenObjectiveText("> msgCat::Obj.Error\r\n>\r\n<size=200%><color=red>Error: Sector in lockdown. Lift lockdown in <color=orange>EXP::B$2</color></color></size>");
                intel.SetVisible(true, 10);
            }
        }

        private static IEnumerator DoorOpeningRoutineLoop()
        {
            // Runs only while the game is InLevel or AfterLevel, so it ends by itself once the
            // level is left.
            while (GameStateManager.CurrentStateName == eGameStateName.InLevel || GameStateManager.CurrentStateName == eGameStateName.AfterLevel)
            {
                // Every 6 to 12 seconds one weak door is picked at random; the int Random.Range
                // excludes its upper bound, so the index stays within 0 to Count - 1.
                yield return new WaitForSeconds(UnityEngine.Random.Range(6f, 12f));
                LG_WeakDoor door = doors[UnityEngine.Random.Range(0, doors.Count)];
                if (door != null)
                {
                    eDoorStatus status = door.LastStatus;
                    // Only doors that are plainly Closed or Open are toggled, and any other status
                    // leaves the door as it is for this round.
                    switch (status)
                    {
                        case eDoorStatus.Closed:
                        case eDoorStatus.Open:
                            door.AttemptOpenCloseInteraction();
                            break;
                    }
                }
            }
        }

        public static void OnLevelLoad()
        {
            doors.Clear();
            // The B3 light controllers are set up before the level's setup runs on them, and before
            // the lights-off sound is posted.
            RundownExperiment.LightControllers.LightControllerBase.InitializeList<RundownExperiment.LightControllers.B3LightController>();
            // The objective sequence starts on every client, and each client shows its own intel
            // text.
            RundownExperiment.Utils.CoroutineHandler.Add(B3ObjectiveSequence());
        }
    }

    public static class C1Info
    {
        public static void OnLevelLoad()
        {

        }
    }

    public static class E1Info
    {
        // Methods
        private static IEnumerator E1ObjectiveSequence()
        {
            yield return null;
        }

        /// <summary>
        /// Freezes the local player's movement for 10 s in total. After 5 s, every enemy with this
        /// persistent ID gets a noise from the master and a sound on each client, and after 5 s
        /// more, movement returns and the master sets manualFail.
        /// </summary>
        public static IEnumerator E1BadEnding()
        {
            Player.PlayerAgent player = Player.PlayerManager.GetLocalPlayerAgent();
            player.Locomotion.enabled = false;

            yield return new WaitForSeconds(5);

            Il2CppArrayBase<EnemyAgent> enemies = UnityEngine.Object.FindObjectsOfType<EnemyAgent>();
            // Unlike the B1 boss search, this loop does not stop at the first match.
            for (int i = 0; i < enemies.Length; i++)
            {
                EnemyAgent enemy = enemies[i];
                if (enemy.EnemyData.persistentID == 63)
                {
                    if (SNet.IsMaster)
                    {
                        NM_NoiseData noiseData = new NM_NoiseData
                        {
                            noiseMaker = null,
                            position = enemy.Position,
                            radiusMin = 0f,
                            radiusMax = 100f,
                            yScale = 1,
                            node = enemy.CourseNode,
                            type = NM_NoiseType.Detectable,
                            includeToNeightbourAreas = true,
                            raycastFirstNode = false
                        };

                        NoiseManager.MakeNoise(noiseData);
                    }

                    // The sound is posted on every client for each matching enemy, outside the
                    // master check.
                    enemy.Sound.Post(530125293U);
                }
            }

            yield return new WaitForSeconds(5);

            player.Locomotion.enabled = true;

            if (SNet.IsMaster)
                    RundownExperimentHooks.manualFail = true;
        }

        /// <summary>
        /// E1ObjectiveSequence yields once and ends, and E1BadEnding is not started by this method.
        /// </summary>
        public static void OnLevelLoad()
        {
            RundownExperiment.Utils.CoroutineHandler.Add(E1ObjectiveSequence());
        }
    }
}
