/*
 * Plays whole expeditions through game state changes and checks how the saved stage states of
 * LevelProgression shape each level. The checks cover doors, fog targets, light intensity and
 * colour, warden intel text, objective credit, cargo items, and the progress sent to clients. The
 * constructor resets every stage state and registers a new floor with three layers as
 * Builder.CurrentFloor. Dispose returns to the lobby, destroys that floor and clears the received
 * progress through reflection, so tests in the shared collection start from the same state. Each
 * test sets progress with SetProgress, creates objects with Door, Light or Enemy, then calls Play,
 * advances time and asserts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Fendavex.RundownExperiment.Progression;
using GameData;
using LevelGeneration;
using Player;
using SNetwork;
using UnityEngine;
using Enemies;
using Xunit;
using Outcome = Fendavex.RundownExperiment.Progression.LevelProgression;

namespace Fendavex.Tests
{
    /// <summary>
    /// Expeditions of the rundown played through the game stand-in: the level is built while generating, then
    /// entered, with the progress of earlier expeditions set beforehand.
    /// </summary>
    [Collection(GameCollection.Name)]
    public class RundownProgressionTests : IDisposable
    {
        /// <summary>
        /// The singleton every test arranges through SetProgress and reads back after each step.
        /// </summary>
        private static LevelProgression Progression => LevelProgression.Instance;

        /// <summary>
        /// Reflection handle on the private levelData field, where progress received as a client is
        /// kept; the networking tests read it, and Dispose sets it back to null.
        /// </summary>
        private static readonly FieldInfo LevelData = typeof(LevelProgression).GetField("levelData", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Created anew for each test; zones, lights and enemies are parented under it, so
        /// destroying it in Dispose removes them too.
        /// </summary>
        private readonly LG_Floor floor;

        public RundownProgressionTests()
        {
            // Runs before anything is built, so no test inherits stage states set or saved by a
            // previous one; default is each enum's 0 value.
            SetProgress(default, default, default, default, default);
            floor = new GameObject("Floor").AddComponent<LG_Floor>();
            // Door looks a layer up by its type among these three, so only these layer types can
            // be passed to it.
            foreach (var type in new[] { LG_LayerType.MainLayer, LG_LayerType.SecondaryLayer, LG_LayerType.ThirdLayer })
            {
                floor.m_layers.Add(new LG_Layer { m_type = type });
            }
            // Code that reads Builder.CurrentFloor while the level is generated and entered sees
            // this floor and its layers.
            Builder.CurrentFloor = floor;
            // Cleared so the intel assertions only see text written by this test's level.
            Intel.m_text = null;
        }

        public void Dispose()
        {
            // The level is left before its floor is destroyed and unregistered.
            GameStateManager.ChangeState(eGameStateName.Lobby);
            UnityEngine.Object.Destroy(floor.gameObject);
            Builder.CurrentFloor = null;
            // Drops progress received as a client;
            // ClientSetUpBeforeTheHostAsksOnceTheHostsAgentIsSetUp relies on it being null at the
            // start.
            LevelData.SetValue(Progression, null);
        }

        /// <summary>
        /// The warden intel panel whose m_text and m_visible the tests read after timed events.
        /// </summary>
        private static PUI_WardenIntel Intel => GuiManager.PlayerLayer.m_wardenIntel;

        /// <summary>
        /// Sets all five stage states in one step; tests pass default for the stages they leave at
        /// 0.
        /// </summary>
        private static void SetProgress(Outcome.A1State a1, Outcome.A2State a2, Outcome.B1State b1, Outcome.B2State b2, Outcome.B3State b3)
        {
            var data = Progression.Data;
            (data.a1, data.a2, data.b1, data.b2, data.b3) = (a1, a2, b1, b2, b3);
        }

        /// <summary>
        /// Converts seconds to frames at 60 per second plus 10 spare frames, so an event due at
        /// exactly that time has run: Seconds(10) runs 610 frames, Seconds(0.5f) 40 and
        /// Seconds(0.2f) 22.
        /// </summary>
        private static void Seconds(float seconds) => GameBoot.Frames((int)(seconds * 60) + 10);

        /// <summary>
        /// The lobby starts the expedition; the level is built while generating, and entered after the ride.
        /// </summary>
        private static void Play(eRundownTier tier, int index)
        {
            // The tier and index pick the expedition whose stage rules apply; in
            // StagesMoveForwardOnSuccessAndPersist, TierA 0 advances a1, TierB 1 advances b2 and
            // TierB 2 advances b3.
            RundownManager.SetActiveExpedition(new pActiveExpedition { tier = tier, expeditionIndex = index });
            // Doors, lights and generators must exist before this call, since the tests check door
            // status right after Play returns.
            GameStateManager.ChangeState(eGameStateName.Generating);
            GameStateManager.ChangeState(eGameStateName.ReadyToStopElevatorRide);
            // Tests only advance time after this state, so their Seconds values count from
            // entering the level.
            GameStateManager.ChangeState(eGameStateName.InLevel);
        }

        /// <summary>
        /// A security door built in a zone of the layer, leading into another zone.
        /// </summary>
        private LG_SecurityDoor Door(LG_LayerType layerType, eLocalZoneIndex builtIn, eLocalZoneIndex leadsTo)
        {
            // Find gives null for a layer type the floor lacks; the constructor adds all three
            // types, so each lookup here finds one.
            var layer = floor.m_layers.Find(l => l.m_type == layerType);
            // An existing zone for the index is reused, so several doors built in one zone share
            // it, as the two doors out of Zone_1 in the A2 test do.
            if (!layer.m_zonesByLocalIndex.TryGetValue(builtIn, out var zone))
            {
                zone = layer.AddZone(builtIn, (int)builtIn);
                // Parented under the floor so that destroying the floor removes it.
                zone.transform.SetParent(floor.transform, true);
            }
            // The door sits in the zone just found and leads into leadsTo; its status is read back
            // with Status.
            return GameFixture.SecurityDoor(zone, leadsTo);
        }

        /// <summary>
        /// Reads the status from the door's sync state, which the tests compare with Open and
        /// Closed after each step.
        /// </summary>
        private static eDoorStatus Status(iLG_Door_Core door) => door.m_sync.GetCurrentSyncState().status;

        /// <summary>
        /// The tests read m_intensity as a fraction of this base value: a base of 2 at 20 % gives
        /// 0.4, and at 5 % gives 0.1.
        /// </summary>
        private LG_Light Light(float intensity)
        {
            var light = new GameObject("Light").AddComponent<LG_Light>();
            light.m_intensity = intensity;
            light.transform.SetParent(floor.transform, true);
            return light;
        }

        [Fact]
        public void StagesMoveForwardOnSuccessAndPersist()
        {
            // The progress file under the custom path, written when a stage advances and read back
            // when Right Alt is pressed.
            var file = Path.Combine(MTFO.Managers.ConfigManager.CustomPath, "RundownExperiment_Progression.data");
            // Each success is a full Play followed by the ExpeditionSuccess state, which is what
            // moves the stage of that level.
            void Succeed(eRundownTier tier, int index)
            {
                Play(tier, index);
                GameStateManager.ChangeState(eGameStateName.ExpeditionSuccess);
            }

            Succeed(eRundownTier.TierA, 0);
            Assert.Equal(Outcome.A1State.CompletedUplink, Progression.Data.a1);
            // A second win of the same level moves a1 one stage further, from CompletedUplink to
            // GotDrugs.
            Succeed(eRundownTier.TierA, 0);
            Assert.Equal(Outcome.A1State.GotDrugs, Progression.Data.a1);
            Succeed(eRundownTier.TierB, 1);
            Assert.Equal(Outcome.B2State.GotCells, Progression.Data.b2);
            Succeed(eRundownTier.TierB, 2);
            Assert.Equal(Outcome.B3State.GatheredLogs, Progression.Data.b3);
            Succeed(eRundownTier.TierB, 2);
            Assert.Equal(Outcome.B3State.CompletedBossFight, Progression.Data.b3);
            // The file stores each state as its number: GotDrugs is saved as 2 and GotCells as 1.
            Assert.Contains("\"a1\":2", File.ReadAllText(file));
            Assert.Contains("\"b2\":1", File.ReadAllText(file));

            // A later win of the stage's level never sets it back.
            Succeed(eRundownTier.TierA, 0);
            Assert.Equal(Outcome.A1State.GotDrugs, Progression.Data.a1);

            // Right Alt reloads the file.
            File.WriteAllText(file, "{\"a1\":0,\"a2\":1,\"b1\":1,\"b2\":2,\"b3\":0}");
            // The key is held for two frames before release, and the reload is checked afterwards.
            Input.PressKey(KeyCode.RightAlt);
            GameBoot.Frames(2);
            Input.ReleaseKey(KeyCode.RightAlt);
            // The numbers from the file are read back: a2 1 counts as the generator done, b1 1 as
            // fixed fog, b2 2 as lockdown disabled, and a1 0 as no uplink.
            Assert.True(Progression.CompletedA2Generator && Progression.FixedFogB1 && Progression.DisabledB2Lockdown);
            Assert.False(Progression.CompletedA1Uplink);
        }

        [Fact]
        public void ClientAgentTakesTheHostsProgress()
        {
            // Host progress with three stages set, which the client must receive with the same
            // values.
            SetProgress(Outcome.A1State.GotDrugs, Outcome.A2State.PoweredGeneratorCluster, default, Outcome.B2State.GotCells, default);
            var host = SNet.LocalPlayer;
            // A second player with its own lookup joins the lobby and acts as the client.
            var client = new SNet_Player { NickName = "Client", Lookup = 2 };
            SNet.Lobby.PlayerJoined(client);
            // The client is the local player only while its agent is set up; the host is restored
            // right after Setup.
            SNet.LocalPlayer = client;
            var agent = new GameObject("ClientAgent").AddComponent<PlayerAgent>();
            // The try block lets the finally restore the shared lobby and local player even when
            // an assertion fails.
            try
            {
                // Setting up the client's agent is what leads to progress being stored in
                // levelData, as the next lines read.
                agent.Setup(client);
                SNet.LocalPlayer = host;
                var received = Assert.IsAssignableFrom<Outcome.RawProgressionData>(LevelData.GetValue(Progression));
                // The received progress is a separate object from the host's own Data.
                Assert.NotSame(Progression.Data, received);
                Assert.Equal((Outcome.A1State.GotDrugs, Outcome.A2State.PoweredGeneratorCluster, Outcome.B2State.GotCells), (received.a1, received.a2, received.b2));

                // The host's Right Alt reloads its file and sends it to the client again.
                File.WriteAllText(Path.Combine(MTFO.Managers.ConfigManager.CustomPath, "RundownExperiment_Progression.data"), "{\"a1\":2,\"a2\":1,\"b1\":1,\"b2\":2,\"b3\":1}");
                Input.PressKey(KeyCode.RightAlt);
                GameBoot.Frames(2);
                Input.ReleaseKey(KeyCode.RightAlt);
                received = (Outcome.RawProgressionData)LevelData.GetValue(Progression);
                // The second send carries the reloaded file: b1 1, b2 2 and b3 1 arrive as
                // OverclockedFogSystems, DisabledLockdown and GatheredLogs.
                Assert.Equal((Outcome.B1State.OverclockedFogSystems, Outcome.B2State.DisabledLockdown, Outcome.B3State.GatheredLogs), (received.b1, received.b2, received.b3));
            }
            finally
            {
                // Puts the host back, removes the client and despawns its agent, whatever the
                // assertions did.
                SNet.LocalPlayer = host;
                SNet.Lobby.Players.Remove(client);
                agent.OnDespawn();
            }
        }

        [Fact]
        public void ClientSetUpBeforeTheHostAsksOnceTheHostsAgentIsSetUp()
        {
            SetProgress(Outcome.A1State.GotDrugs, default, default, default, default);
            // A lobby whose master is another player, seen from a client.
            var local = SNet.LocalPlayer;
            // The master flag moves from the usual local player to this new host, so the local
            // side acts as a client.
            var host = new SNet_Player { NickName = "Host", Lookup = 3, IsMaster = true };
            var client = new SNet_Player { NickName = "Client", Lookup = 4 };
            local.IsMaster = false;
            SNet.Lobby.PlayerJoined(host);
            SNet.Lobby.PlayerJoined(client);
            // The local player becomes the client for the whole test, and the finally block
            // switches it back.
            SNet.LocalPlayer = client;
            var clientAgent = new GameObject("ClientAgent").AddComponent<PlayerAgent>();
            var hostAgent = new GameObject("HostAgent").AddComponent<PlayerAgent>();
            try
            {
                // The client's agent is set up before any host agent exists, so nothing has been
                // received yet.
                clientAgent.Setup(client);
                Assert.Null(LevelData.GetValue(Progression));
                // Once the host's agent is set up, the client's request is answered and the host's
                // a1 arrives.
                hostAgent.Setup(host);
                var received = Assert.IsAssignableFrom<Outcome.RawProgressionData>(LevelData.GetValue(Progression));
                Assert.Equal(Outcome.A1State.GotDrugs, received.a1);

                // A game packet added after the custom ones takes the first index.
                var gamePacket = new SNet_Packet();
                // Added to the client agent's replicator after the custom packets were registered
                // in Setup.
                clientAgent.GetReplicator().AddPacket(gamePacket);
                Assert.Equal(0, gamePacket.Index);
            }
            finally
            {
                (SNet.LocalPlayer, local.IsMaster) = (local, true);
                // Removes both added players and despawns both agents after the original local
                // player and its master flag are restored.
                SNet.Lobby.Players.Remove(host);
                SNet.Lobby.Players.Remove(client);
                clientAgent.OnDespawn();
                hostAgent.OnDespawn();
            }
        }

        [Fact]
        public void A2OpensByTheUplinkAndCountsItsPoweredCells()
        {
            // A1 has only reached the uplink and A2 has no progress.
            SetProgress(Outcome.A1State.CompletedUplink, default, default, default, default);
            // Entry door into Zone_1, then two doors out of Zone_1 into Zone_5 and Zone_7.
            var entry = Door(LG_LayerType.MainLayer, eLocalZoneIndex.Zone_0, eLocalZoneIndex.Zone_1);
            var zone5 = Door(LG_LayerType.MainLayer, eLocalZoneIndex.Zone_1, eLocalZoneIndex.Zone_5);
            var zone7 = Door(LG_LayerType.MainLayer, eLocalZoneIndex.Zone_1, eLocalZoneIndex.Zone_7);
            var cluster = new GameObject("Cluster").AddComponent<LG_PowerGeneratorCluster>();
            cluster.transform.SetParent(floor.transform, true);
            // Four cells in the cluster; the asserts below show one powered cell leaves Zone_5
            // open and a second one closes it.
            var cells = Enumerable.Range(0, 4).Select(i => new GameObject("Generator").AddComponent<LG_PowerGenerator_Core>()).ToArray();
            cluster.m_generators = cells;
            var light = Light(2f);
            // Zone_5 is opened before Play so the later close can be seen.
            zone5.m_sync.AttemptDoorInteraction(eDoorInteractionType.Open);

            Play(eRundownTier.TierA, 1);
            // The entry is open on entering the level.
            Assert.Equal(eDoorStatus.Open, Status(entry));
            // No cell powered: the lights keep the least, 20 %.
            Assert.Equal(0.4f, light.m_intensity, 3);
            Seconds(10);
            // The lockdown intel appears within 10 s of entering.
            Assert.Contains("Lockdown to <color=orange>ZONE_21</color> lifted", Intel.m_text);

            cells[0].SetPowered(true);
            Assert.Equal(eDoorStatus.Open, Status(zone5));
            cells[1].SetPowered(true);
            // The second powered cell closes Zone_5 again.
            Assert.Equal(eDoorStatus.Closed, Status(zone5));
            Seconds(10);
            // Ten seconds after the second cell, the power intel appears.
            Assert.Contains("Power restored to <color=orange>ZONE_25</color>", Intel.m_text);

            // The objective restores the lights and cycles them through the alarm colour.
            SolveObjective(secondary: false);
            Assert.Equal(eDoorStatus.Open, Status(zone7));
            // The objective brings the light back to its full base of 2.
            Assert.Equal(2f, light.m_intensity);
            Seconds(1);
            // One second later the light's colour is no longer opaque white.
            Assert.NotEqual(new Color(1f, 1f, 1f, 1f), light.m_color);
        }

        /// <summary>
        /// Reports the main or the secondary objective item as solved through the manager's state
        /// change; only one of the two statuses is set, so each call credits just one objective.
        /// </summary>
        private static void SolveObjective(bool secondary)
        {
            var state = secondary
                ? new pWardenObjectiveState { second_status = eWardenObjectiveStatus.WardenObjectiveItemSolved }
                : new pWardenObjectiveState { main_status = eWardenObjectiveStatus.WardenObjectiveItemSolved };
            WardenObjectiveManager.OnStateChange(default, state, false);
        }

        /// <summary>
        /// Enemy with the given data-block ID at a position, parented under the floor so it is
        /// destroyed with it.
        /// </summary>
        private EnemyAgent Enemy(uint id, Vector3 position)
        {
            var enemy = new GameObject("Enemy").AddComponent<EnemyAgent>();
            enemy.EnemyData = new EnemyDataBlock { persistentID = id };
            enemy.Position = position;
            enemy.transform.SetParent(floor.transform, true);
            return enemy;
        }

        [Fact]
        public void A1UnlocksByTheLogsFogsByB1AndFlashesItsLights()
        {
            // Only B1's fog stage is set.
            SetProgress(default, default, Outcome.B1State.OverclockedFogSystems, default, default);
            // Fog block 72 is registered so the level can target it; the test later reads it back
            // as the target.
            FogSettingsDataBlock.AddBlock(new FogSettingsDataBlock { persistentID = 72 });
            var entry = Door(LG_LayerType.MainLayer, eLocalZoneIndex.Zone_0, eLocalZoneIndex.Zone_1);
            var lockdown = Door(LG_LayerType.MainLayer, eLocalZoneIndex.Zone_1, eLocalZoneIndex.Zone_3);
            var zone7 = Door(LG_LayerType.MainLayer, eLocalZoneIndex.Zone_3, eLocalZoneIndex.Zone_7);
            // Door in the secondary layer's Zone_0; it stays closed on entering, and opening it
            // makes the light flash.
            var secondary = Door(LG_LayerType.SecondaryLayer, eLocalZoneIndex.Zone_0, eLocalZoneIndex.Zone_0);
            var light = Light(2f);

            Play(eRundownTier.TierA, 0);
            Assert.Equal(eDoorStatus.Open, Status(entry));
            // The lockdown door into Zone_3 is already open on entering.
            Assert.Equal(eDoorStatus.Open, Status(lockdown));
            Assert.Equal(eDoorStatus.Closed, Status(secondary));
            Seconds(5);
            Assert.Equal(72u, LocalPlayerAgentSettings.Current.m_targetFogSettings.persistentID);
            // Within 5 s the fog blend reaches 1, meaning fully blended in.
            Assert.True(LocalPlayerAgentSettings.Current.m_fogBlend >= 1f);
            // A2's generator is not done: the lights keep 5 %.
            Assert.Equal(0.1f, light.m_intensity, 3);

            // Opening the secondary door by hand.
            secondary.m_sync.AttemptDoorInteraction(eDoorInteractionType.Open);
            Seconds(0.5f);
            // Half a second later the light is no longer white.
            Assert.NotEqual(new Color(1f, 1f, 1f, 1f), light.m_color);

            SolveObjective(secondary: true);
            // Solving the secondary objective turns the lights off at once and opens Zone_7, and a
            // null item is recorded as solved.
            Assert.Equal(0f, light.m_intensity);
            Assert.Equal(eDoorStatus.Open, Status(zone7));
            Assert.Contains(null, WardenObjectiveManager.Current.m_solvedItems);
            Seconds(9);
            // Nine seconds later the lights are back at the base of 2.
            Assert.Equal(2f, light.m_intensity);

            // Played again, the fog blends in anew.
            GameStateManager.ChangeState(eGameStateName.Lobby);
            Play(eRundownTier.TierA, 0);
            Seconds(1);
            // One second into the new run, the blend lies between 0.1 and 0.5 instead of keeping
            // the 1 from the first run.
            Assert.InRange(LocalPlayerAgentSettings.Current.m_fogBlend, 0.1f, 0.5f);
        }

        [Fact]
        public void A2WithoutACellClusterKeepsTheLeastLight()
        {
            // The level has no cell cluster at all.
            var light = Light(2f);
            Play(eRundownTier.TierA, 1);
            // The lights still dim to 20 % of 2, which is 0.4.
            Assert.Equal(0.4f, light.m_intensity, 3);
        }

        [Fact]
        public void A2LateJoinerSeesNoIntelForRecalledCells()
        {
            var cluster = new GameObject("Cluster").AddComponent<LG_PowerGeneratorCluster>();
            cluster.transform.SetParent(floor.transform, true);
            var cells = Enumerable.Range(0, 2).Select(i => new GameObject("Generator").AddComponent<LG_PowerGenerator_Core>()).ToArray();
            cluster.m_generators = cells;

            // Two cells and no progress set.
            Play(eRundownTier.TierA, 1);
            Seconds(10);
            // Cleared after the entry messages, so only intel written later would show up.
            Intel.m_text = null;
            // The cell is powered as a drop-in state, as a player joining late sees it; ten
            // seconds later no intel has been written.
            cells[0].SetPowered(true, isDropinState: true);
            Seconds(10);
            Assert.Null(Intel.m_text);
        }

        [Fact]
        public void B1FogAndEventsFollowItsGeneratorsAndTheCageWaitsForTheCells()
        {
            // A2 is done while A1 and B2 are not, so the first cage checks run without cells or
            // drugs.
            SetProgress(default, Outcome.A2State.PoweredGeneratorCluster, default, default, default);
            // Setup block 1 loads rundown 9, whose first TierB expedition uses fog 100; the
            // asserts show the target moving to 101 after one generator and to 102 after two.
            GameSetupDataBlock.AddBlock(new GameSetupDataBlock { persistentID = 1, RundownIdToLoad = 9 });
            var rundown = new RundownDataBlock { persistentID = 9 };
            rundown.TierB.Add(new RundownExpeditionData { Expedition = { FogSettings = 100 } });
            RundownDataBlock.AddBlock(rundown);
            FogSettingsDataBlock.AddBlock(new FogSettingsDataBlock { persistentID = 101 });
            FogSettingsDataBlock.AddBlock(new FogSettingsDataBlock { persistentID = 102 });
            var generators = Enumerable.Range(0, 2).Select(i => new GameObject("Generator").AddComponent<LG_PowerGenerator_Core>()).ToArray();
            foreach (var generator in generators)
            {
                // Both generators are marked as warden objective generators and parented under the
                // floor.
                generator.m_isWardenObjective = true;
                generator.transform.SetParent(floor.transform, true);
            }
            // The lockdown door into Zone_3 and the door into Zone_6 are both built in Zone_1.
            var lockdown = Door(LG_LayerType.MainLayer, eLocalZoneIndex.Zone_1, eLocalZoneIndex.Zone_3);
            var wood = Door(LG_LayerType.MainLayer, eLocalZoneIndex.Zone_1, eLocalZoneIndex.Zone_6);
            var boss = Enemy(58, Vector3.zero);
            var light = Light(2f);
            // Cargo cage and arm on one object; without B2's cells the cage is hidden and the arm
            // stays in.
            var cage = new GameObject("Cage").AddComponent<ElevatorCargoCage>();
            var arm = cage.gameObject.AddComponent<ElevatorCage>();

            Play(eRundownTier.TierB, 0);
            Assert.Equal(eDoorStatus.Open, Status(lockdown));
            cage.SpawnObjectiveItemsInLandingArea();
            arm.ExtendCargoArm();
            Assert.False(cage.gameObject.activeSelf);
            Assert.False(arm.m_cargoArmExtended);
            // After 25 s the intel reports no cells, and the panel is visible.
            Seconds(25);
            Assert.Contains("Local scans show no cells in sector", Intel.m_text);
            Assert.True(Intel.m_visible);

            generators[0].SetPowered(true);
            Assert.Equal(101u, LocalPlayerAgentSettings.Current.m_targetFogSettings.persistentID);
            // The first generator also shows the hostile biomass notice at once.
            Assert.Contains("NOTICE: HOSTILE BIOMASS NEAR SECTOR", Intel.m_text);
            Seconds(0.2f);
            // Two tenths of a second after the first generator, the light is between 1.8 and 2.
            Assert.InRange(light.m_intensity, 1.8f, 2f);

            generators[1].SetPowered(true);
            Assert.Equal(102u, LocalPlayerAgentSettings.Current.m_targetFogSettings.persistentID);
            GameBoot.Frames(2);
            // Two frames after the second generator the lights are off.
            Assert.Equal(0f, light.m_intensity);
            Seconds(7);
            // Seven seconds later the door into Zone_6 is open, and the warning follows two
            // seconds after that.
            Assert.Equal(eDoorStatus.Open, Status(wood));
            Seconds(2);
            Assert.Contains("WARNING: HOSTILE BIOMASS DETECTED", Intel.m_text);
            // The last noise was made at the position of the enemy with ID 58.
            Assert.Equal(boss.Position, NoiseManager.m_noises[^1].position);

            // With the cells and A1's drugs the cage carries the drugs.
            SetProgress(Outcome.A1State.GotDrugs, Outcome.A2State.PoweredGeneratorCluster, default, Outcome.B2State.GotCells, default);
            // The cargo items are placed in the elevator area, which here is the first area of the
            // main layer's first zone.
            Builder.m_elevatorArea = floor.m_layers[0].m_zones[0].m_areas[0];
            cage.SpawnObjectiveItemsInLandingArea();
            arm.ExtendCargoArm();
            Assert.True(cage.gameObject.activeSelf && arm.m_cargoArmExtended);
            // The first item moved to the cargo carries pickup item ID 131.
            Assert.Equal(131u, cage.m_itemsToMoveToCargo[0].GetComponent<LG_PickupItem>().m_itemID);
        }

        [Fact]
        public void B2ChoosesItsDoorByCellsAndFogAndCreditsTheSecondObjective()
        {
            var main = Door(LG_LayerType.MainLayer, eLocalZoneIndex.Zone_1, eLocalZoneIndex.Zone_2);
            var secondary = Door(LG_LayerType.SecondaryLayer, eLocalZoneIndex.Zone_0, eLocalZoneIndex.Zone_0);
            Play(eRundownTier.TierB, 1);
            // Without B2's progress the main door stays closed and the secondary door opens.
            Assert.Equal((eDoorStatus.Closed, eDoorStatus.Open), (Status(main), Status(secondary)));
            Seconds(25);
            Assert.Contains("COLLECT <color=orange>3</color> CELLS", Intel.m_text);
            // The lobby state ends the run, so the next Play enters anew with the changed
            // progress.
            GameStateManager.ChangeState(eGameStateName.Lobby);

            // With cells and overclocked fog, the main door opens even after it was closed by
            // hand.
            SetProgress(default, default, Outcome.B1State.OverclockedFogSystems, Outcome.B2State.GotCells, default);
            main.m_sync.AttemptDoorInteraction(eDoorInteractionType.Close);
            Play(eRundownTier.TierB, 1);
            Assert.Equal(eDoorStatus.Open, Status(main));
            // The solved list grows by one when the secondary objective is reported.
            int solved = WardenObjectiveManager.Current.m_solvedItems.Count;
            SolveObjective(secondary: true);
            Assert.Equal(solved + 1, WardenObjectiveManager.Current.m_solvedItems.Count);
        }

        [Fact]
        public void B3DimsWithoutA2AndLiftsTheLockdownWithWeakDoorsToggling()
        {
            // Only B2's lockdown is disabled; A2 is not done, so the lights go out.
            SetProgress(default, default, default, Outcome.B2State.DisabledLockdown, default);
            var entry = Door(LG_LayerType.MainLayer, eLocalZoneIndex.Zone_0, eLocalZoneIndex.Zone_1);
            // A weak door, set up with null and parented under the floor, whose LastStatus is
            // watched at the end.
            var weak = new GameObject("WeakDoor").AddComponent<LG_WeakDoor>();
            weak.Setup(null);
            weak.transform.SetParent(floor.transform, true);
            var light = Light(2f);

            Play(eRundownTier.TierB, 2);
            // The lights are off on entering the level.
            Assert.Equal(0f, light.m_intensity);
            Seconds(10);
            // Within 10 s the global lights-off event has been posted through the light
            // controllers' shared sound.
            Assert.Contains(AK.EVENTS.LIGHTS_OFF_GLOBAL, RundownExperiment.LightControllers.LightControllerBase.m_sound.m_postedEvents);
            // The intel shows LevelProgression's A2_NOTCOMPLETED text.
            Assert.Equal(Outcome.A2_NOTCOMPLETED, Intel.m_text);
            Seconds(15);
            // At about 25 s the entry opens and the lockdown intel follows.
            Assert.Equal(eDoorStatus.Open, Status(entry));
            Assert.Contains("Lockdown in sector disengaged", Intel.m_text);
            // A weak door toggles every 6 to 12 seconds.
            Assert.True(GameFixture.FramesUntil(() => weak.LastStatus == eDoorStatus.Open, 12 * 60 + 10));
        }

        [Fact]
        public void E1ThirdLayerDoorEndsInFailure()
        {
            // Door from the third layer's Zone_0 into Zone_1; opening it starts the failure
            // sequence.
            var door = Door(LG_LayerType.ThirdLayer, eLocalZoneIndex.Zone_0, eLocalZoneIndex.Zone_1);
            // Enemy with ID 63, 4 units from the origin, whose sound and noise are checked.
            var enemy = Enemy(63, new Vector3(4, 0, 0));
            var player = PlayerManager.GetLocalPlayerAgent();
            Play(eRundownTier.TierE, 0);

            door.m_sync.AttemptDoorInteraction(eDoorInteractionType.Open);
            Seconds(0.1f);
            // A tenth of a second after the door opens, the local player's movement is disabled.
            Assert.False(player.Locomotion.enabled);
            Seconds(5);
            // Within 5 s the enemy posts the event with that ID and makes a noise at its own
            // position.
            Assert.Contains(530125293u, enemy.Sound.m_postedEvents);
            Assert.Equal(enemy.Position, NoiseManager.m_noises[^1].position);
            // The expedition has not failed at about 5 s; by about 10 s movement is back and the
            // failure check turns true.
            Assert.False(WardenObjectiveManager.CheckExpeditionFailed());
            Seconds(5);
            Assert.True(player.Locomotion.enabled);
            Assert.True(WardenObjectiveManager.CheckExpeditionFailed());
            GameStateManager.ChangeState(eGameStateName.ExpeditionFail);
            // After the state moves to ExpeditionFail, the check reads false again.
            Assert.False(WardenObjectiveManager.CheckExpeditionFailed());
        }

        [Fact]
        public void Item160SwingTagsVisibleEnemiesNearAndTheHitOne()
        {
            var owner = PlayerManager.GetLocalPlayerAgent();
            owner.Position = Vector3.zero;
            // Near is 5 units away, far 15, and hidden 8 along z with the wall on the line towards
            // it; only near is tagged by the push.
            var near = Enemy(1, new Vector3(5, 0, 0));
            var far = Enemy(1, new Vector3(-15, 0, 0));
            var hidden = Enemy(1, new Vector3(0, 0, 8));
            var wall = new GameObject("Wall");
            wall.transform.position = new Vector3(0, 1.6f, 4);
            wall.transform.SetParent(floor.transform, true);
            wall.AddComponent<Collider>();
            foreach (var enemy in new[] { near, far, hidden })
            {
                // Each enemy gets a collider with a radius of 2.
                enemy.gameObject.AddComponent<Collider>().radius = 2f;
            }
            var spear = new GameObject("Spear").AddComponent<Gear.MeleeWeaponFirstPerson>();
            // The melee weapon carries item 160 and belongs to the local player at the origin.
            spear.ItemDataBlock = new ItemDataBlock { persistentID = 160 };
            spear.Owner = owner;
            // Cleared so the assertions see only this swing's tags.
            ToolSyncManager.m_taggedEnemies.Clear();

            // Entering the push state tags only the near enemy.
            new Gear.MWS_Push { m_weapon = spear }.Enter();
            Assert.Equal(new[] { near }, ToolSyncManager.m_taggedEnemies);
            // A direct hit on far, which the push left out, still tags it as the last entry.
            spear.DoAttackDamage(new Gear.MeleeWeaponDamageData { damageGO = far.gameObject }, false);
            Assert.Equal(far, ToolSyncManager.m_taggedEnemies[^1]);
        }
    }
}
