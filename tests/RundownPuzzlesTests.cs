/*
 * Builds small levels by hand for the custom terminal puzzles and plays them through terminal
 * commands, checking output text, doors, waves, intel, objective credit and failure. Generate
 * installs a new WardenObjectiveManager with one main-layer objective of the given ID and type and
 * starts generating. Build adds eight zones, security doors into Zones 5 to 7 with terminal
 * markers and the objective's distribution job, runs the jobs and enters the level; BuildReactor
 * does the same for the tier C reactor level. Type, CodeTerminal, DoorInto and Upload read what a
 * player would read and type the answer, while Seconds ticks the engine in half-second steps.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Fendavex.CustomTerminalPuzzles;
using GameData;
using LevelGeneration;
using UnityEngine;
using Xunit;

namespace Fendavex.Tests
{
    /// <summary>
    /// The rundown's terminal puzzles in a level built for their objective: 005 places the objective terminal in
    /// Zone_1 of the main layer, and the zones 5 to 7 behind Zone_4's security doors hold a terminal each.
    /// </summary>
    [Collection(GameCollection.Name)]
    public class RundownPuzzlesTests : IDisposable
    {
        /// <summary>
        /// Main layer of the last level built; CodeTerminal and Upload search its zones for
        /// terminals.
        /// </summary>
        private LG_Layer layer;

        /// <summary>
        /// Default target for Type: the objective terminal in Zone_1, or the reactor's own terminal
        /// after BuildReactor.
        /// </summary>
        private LG_ComputerTerminal objective;

        /// <summary>
        /// Security doors keyed by the zone they lead into, filled while building; DoorInto looks
        /// doors up by a terminal's zone.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<eLocalZoneIndex, LG_SecurityDoor> doors = new();

        /// <summary>
        /// Runs after every test, so the next test starts in the lobby with no floor.
        /// </summary>
        public void Dispose() => Leave();

        /// <summary>
        /// Back to the lobby: the level is cleaned up and its objects destroyed.
        /// </summary>
        private static void Leave()
        {
            // The lobby state comes first, then the objective cleanup.
            GameStateManager.ChangeState(eGameStateName.Lobby);
            WardenObjectiveManager.OnLevelCleanup();
            // Skipped when no floor is registered.
            if (Builder.CurrentFloor != null)
            {
                UnityEngine.Object.Destroy(Builder.CurrentFloor.gameObject);
            }
            Builder.CurrentFloor = null;
        }

        /// <summary>
        /// The expedition starts generating, with the objective placed in one zone of the main layer.
        /// </summary>
        private static void Generate(uint objectiveID, eWardenObjectiveType type, eLocalZoneIndex placement, eRundownTier tier, int index)
        {
            // The previous level's objects are gone.
            foreach (var old in UnityEngine.Object.FindObjectsOfType<LG_ComputerTerminal>())
            {
                // Terminals from an earlier level are destroyed, so FindObjectsOfType in Upload
                // finds only this level's terminals.
                UnityEngine.Object.Destroy(old.gameObject);
            }
            // A new manager, so objectives, solved items and interactions from an earlier level
            // are gone.
            WardenObjectiveManager.Current = new WardenObjectiveManager();
            // Only the main layer gets an active objective; BuildReactor copies it to another
            // layer when asked.
            WardenObjectiveManager.Current.m_activeWardenObjectives[LG_LayerType.MainLayer] = new WardenObjectiveDataBlock { persistentID = objectiveID, Type = type };
            var expedition = new ExpeditionInTierData();
            // A single placement list holding the one zone the objective is placed in.
            expedition.MainLayerData.ObjectiveData.ZonePlacementDatas.Add(new() { new ZonePlacementData { LocalIndex = placement } });
            // Tier and index choose the expedition: TierB 1 for the root access and log upload
            // puzzles, TierC 0 for the reactor.
            RundownManager.SetActiveExpedition(new pActiveExpedition { tier = tier, expeditionIndex = index }, expedition);
            GameStateManager.ChangeState(eGameStateName.Generating);
        }

        /// <summary>
        /// Records the door under the zone it leads to, replacing any earlier door recorded for
        /// that zone.
        /// </summary>
        private void SecurityDoor(LG_Zone builtIn, eLocalZoneIndex leadsTo) => doors[leadsTo] = GameFixture.SecurityDoor(builtIn, leadsTo);

        private void Build(uint objectiveID)
        {
            // Objective type 100 in Zone_1 of TierB's second expedition; the IDs 75, 5111 and 78
            // give the different puzzles tested below.
            Generate(objectiveID, (eWardenObjectiveType)100, eLocalZoneIndex.Zone_1, eRundownTier.TierB, 1);

            Builder.CurrentFloor = new GameObject("Floor").AddComponent<LG_Floor>();
            layer = new LG_Layer { m_type = LG_LayerType.MainLayer };
            Builder.CurrentFloor.m_layers.Add(layer);
            for (int i = 0; i < 8; i++)
            {
                // Zones 0 to 7 get the numbers 400 plus their index, so Zone_4 is 404.
                var zone = layer.AddZone((eLocalZoneIndex)i, 400 + i);
                // Zones 1 to 4 are built from the zone before them and Zone_0 from itself, while
                // 5, 6 and 7 all come from Zone_4: for i = 3 the source is Zone_2, for i = 6 it is
                // Zone_4.
                zone.m_settings.m_zoneData = new ExpeditionZoneData { LocalIndex = (eLocalZoneIndex)i, BuildFromLocalIndex = i > 4 ? eLocalZoneIndex.Zone_4 : (eLocalZoneIndex)Math.Max(i - 1, 0) };
                zone.transform.SetParent(Builder.CurrentFloor.transform, true);
                if (i > 4)
                {
                    // Each zone from 5 to 7 sits behind its own security door out of Zone_4 and
                    // gets a terminal marker in its first area; these are the terminals
                    // CodeTerminal can name.
                    SecurityDoor(layer.m_zonesByLocalIndex[eLocalZoneIndex.Zone_4], (eLocalZoneIndex)i);
                    LG_Factory.InjectJob(new LG_FunctionMarkerBuilder { m_node = zone.m_areas[0].m_courseNode, m_function = ExpeditionFunction.Terminal }, LG_Factory.BatchName.FunctionMarkers);
                }
            }
            // The distribution job places the objective in the zone Generate set.
            LG_Factory.InjectJob(new LG_Distribute_WardenObjective(layer), LG_Factory.BatchName.Distribution);
            LG_Factory.BuildJobs();
            // The first terminal spawned in Zone_1, the objective's placement.
            objective = layer.m_zonesByLocalIndex[eLocalZoneIndex.Zone_1].TerminalsSpawnedInZone[0];

            GameStateManager.ChangeState(eGameStateName.ReadyToStopElevatorRide);
            GameStateManager.ChangeState(eGameStateName.InLevel);
            // One frame after entering, before the test types anything.
            GameBoot.Frames(1);
        }

        private string Type(string line, LG_ComputerTerminal terminal = null)
        {
            // Commands go to the objective terminal unless another terminal is passed.
            terminal ??= objective;
            terminal.m_command.EvaluateInput(line);
            // The output lines are joined with newlines, and the tests search the result with
            // Contains.
            return string.Join("\n", terminal.m_command.m_outputLines);
        }

        /// <summary>
        /// The terminal the objective's last output names, and the code of the log placed on it.
        /// </summary>
        private (LG_ComputerTerminal terminal, string code) CodeTerminal()
        {
            // The last match is used, so after each new round the newest LOCATE line names the
            // terminal; for example LOCATE <color=orange>TERMINAL_1</color> gives TERMINAL_1.
            var key = Regex.Matches(string.Join("\n", objective.m_command.m_outputLines), "LOCATE <color=orange>(\\w+)</color>").Last().Groups[1].Value;
            // Single throws unless exactly one terminal in the layer has that key.
            var terminal = layer.m_zones.SelectMany(z => z.TerminalsSpawnedInZone.ToArray()).Single(t => t.ItemKey == key);
            var log = terminal.GetLocalLogs()["VERIFICATION_EMAIL.LOG"].FileContent;
            // The code may contain letters, digits, underscores and hyphens; for example code is:
            // <color=orange>AB-12</color> gives AB-12.
            return (terminal, Regex.Match(log, "code is: <color=orange>([\\w-]+)</color>").Groups[1].Value);
        }

        /// <summary>
        /// Status of the door into the terminal's zone; in Build only Zones 5 to 7 have a recorded
        /// door.
        /// </summary>
        private eDoorStatus DoorInto(LG_ComputerTerminal terminal) => doors[terminal.SpawnNode.m_zone.LocalIndex].m_sync.GetCurrentSyncState().status;

        [Fact]
        public void RootAccess75RunsItsRoundsAndWrongCodesRaiseTheWave()
        {
            // Objective ID 75 gives the root access puzzle from the TerminalPuzzles namespace.
            Build(75);
            var puzzle = Assert.IsType<RundownExperiment.TerminalPuzzles.B2TerminalPuzzle>(ExtendedTerminal.GetTerminal(objective.Pointer).Puzzle);

            // ROOT asks for verification, and two frames later a wave with settings 48 and
            // population 1 has been started.
            Assert.Contains("Verification required", Type("ROOT"));
            GameBoot.Frames(2);
            var waves = Mastermind.Mastermind.Current.m_events.Values.ToList();
            Assert.Equal((48u, 1u), (waves[^1].m_settingsID, waves[^1].m_populationID));
            Assert.Contains("VERIFICATION REQUIRED", GuiManager.InteractionLayer.m_message);

            // Three rounds, each naming a terminal and code through CodeTerminal.
            for (int round = 0; round < 3; round++)
            {
                var (terminal, code) = CodeTerminal();
                // The door into that round's terminal is not closed.
                Assert.NotEqual(eDoorStatus.Closed, DoorInto(terminal));
                if (round == 0)
                {
                    // Three wrong codes: the wave is stopped for a harder one.
                    for (int i = 0; i < 3; i++)
                    {
                        Assert.Contains("Invalid Verification Code", Type("ADMIN_VERIFY wrong-code"));
                    }
                    // Two frames for the harder wave with settings 49 and population 4 to be
                    // started.
                    GameBoot.Frames(2);
                    var harder = Mastermind.Mastermind.Current.m_events.Values.Last();
                    Assert.Equal((49u, 4u), (harder.m_settingsID, harder.m_populationID));
                }
                // The code is typed in lower case, and it is still accepted.
                Type("ADMIN_VERIFY " + code.ToLower());
            }
            // After the last round DISABLE_LOCKDOWN completes the objective: lockdown intel, the
            // solved flag and the solved list.
            Assert.Contains("LOCKDOWN HAS BEEN DISABLED", Type("DISABLE_LOCKDOWN"));
            Assert.Contains("ZONE_408", GuiManager.PlayerLayer.m_wardenIntel.m_text);
            Assert.True(objective.ObjectiveItemSolved);
            Assert.Contains(objective, WardenObjectiveManager.Current.m_solvedItems);
        }

        /// <summary>
        /// Ticks in 0.5 s steps while t is below seconds, so a fraction rounds up to the next step:
        /// Seconds(10) is 20 ticks and Seconds(98) is 196.
        /// </summary>
        private static void Seconds(float seconds)
        {
            for (float t = 0; t < seconds; t += 0.5f)
            {
                EngineLoop.Tick(0.5f);
            }
        }

        [Fact]
        public void RootAccess5111RunsThreeRoundsAndCountsAsTheLayersItem()
        {
            // Objective ID 5111 gives the puzzle from the Objectives.B2 namespace.
            Build(5111);
            var puzzle = Assert.IsType<RundownExperiment.Objectives.B2.B2TerminalPuzzle>(ExtendedTerminal.GetTerminal(objective.Pointer).Puzzle);

            // Reaching the terminal reports the objective item found.
            WardenObjectiveManager.CurrentState = new pWardenObjectiveState { main_subObj = eWardenSubObjectiveStatus.GoTo };
            // The GoTo sub-objective is set just before the player reaches the terminal.
            objective.OnProximityEnter();
            var found = WardenObjectiveManager.Current.m_interactions.Last();
            // Reported as FinishWardenObjectiveGoTo for item 0, which is stored as index plus one.
            Assert.Equal((eWardenObjectiveInteractionType.FinishWardenObjectiveGoTo, (byte)1), (found.type, found.itemIndexPlusOne));

            // ADMIN_VERIFY before ROOT is refused.
            Assert.Contains("Terminal does not have root access", Type("ADMIN_VERIFY abc"));
            // Refused before root, DISABLE_LOCKDOWN asks for the help sub-objective once.
            Type("DISABLE_LOCKDOWN");
            // The second refusal adds no further SolveItemHelp interaction, so there is exactly
            // one.
            Assert.Contains("Terminal does not have root access", Type("DISABLE_LOCKDOWN"));
            Assert.Single(WardenObjectiveManager.Current.m_interactions, i => i.newSubObj == eWardenSubObjectiveStatus.SolveItemHelp);
            Type("ROOT");
            // Ten seconds after ROOT, the first round's LOCATE line is shown.
            Seconds(10);
            for (int round = 0; round < 3; round++)
            {
                var (terminal, code) = CodeTerminal();
                Assert.NotEqual(eDoorStatus.Closed, DoorInto(terminal));
                if (round == 0)
                {
                    // A single wrong code in the first round only gives the error.
                    Assert.Contains("Invalid Verification Code", Type("ADMIN_VERIFY wrong-code"));
                }
                // The objective is not completed before the final round's code.
                Assert.False(WardenObjectiveManager.CheckWardenObjectiveCompleted(LG_LayerType.MainLayer));
                Type("ADMIN_VERIFY " + code.ToLower());
            }
            Assert.Contains("ROOT ACCESS AQUIRED", Type("DISABLE_LOCKDOWN"));
            Assert.True(puzzle.ObjectiveItemSolved);
            // After the last round the puzzle is solved and the main layer's objective counts as
            // completed.
            Assert.True(WardenObjectiveManager.CheckWardenObjectiveCompleted(LG_LayerType.MainLayer));
            WardenObjectiveManager.UpdateObjectiveItemCollectionTextFragment(LG_LayerType.MainLayer);
            var text = WardenObjectiveManager.Current.m_textFragmentInputs[LG_LayerType.MainLayer];
            // The solved item is shown struck through, and the count is 1.
            Assert.Equal(("1", $"<s>{objective.ItemKey}</s>"), (text[eWardenTextFragment.SecondaryCount], text[eWardenTextFragment.SecondaryList]));
            // The layer's only objective item names its extra objective.
            Assert.Equal(puzzle.PublicName, text[eWardenTextFragment.ExtraObjective]);
        }

        [Fact]
        public void RootAccess5111FailsTheExpeditionOnceItsThirdAttemptTimesOut()
        {
            // The same puzzle as above, left to time out.
            Build(5111);
            Type("ROOT");
            Seconds(10);
            var first = CodeTerminal();
            // Attempt 1 has 150 s, then 65 s of overtime; attempt 2 starts over with another code.
            Seconds(230);
            // Empty input only reads the terminal's output, which now reports the restart.
            Assert.Contains("Restarting verification (2 attempts remaining)", Type(""));
            Seconds(10);
            // The new attempt gives a new code.
            Assert.NotEqual(first.code, CodeTerminal().code);
            Assert.False(WardenObjectiveManager.CheckExpeditionFailed());

            // 600 more seconds cover the two remaining attempts of 215 s each, 430 s in all.
            Seconds(600);
            // The failure check reads true once and false on the very next call.
            Assert.True(WardenObjectiveManager.CheckExpeditionFailed());
            Assert.False(WardenObjectiveManager.CheckExpeditionFailed());
        }

        [Fact]
        public void RootAccess5111TakesTheMastersStateFromTheNetwork()
        {
            Build(5111);
            var puzzle = (RundownExperiment.Objectives.B2.B2TerminalPuzzle)ExtendedTerminal.GetTerminal(objective.Pointer).Puzzle;
            var packet = RundownExperiment.Networking.NET_B2TerminalPuzzleStatePacket.GetOrCreate();
            // The state the master would send: all rounds finished, attempt 1, round -1, for the
            // objective terminal's sync ID.
            var state = new RundownExperiment.Objectives.B2.pB2TerminalPuzzleState { terminalID = objective.SyncID, status = RundownExperiment.Objectives.B2TerminalPuzzleStatus.FinishedAllRounds, attempt = 1, round = -1 };
            // Bytes built with the master agent's replicator key and the packet's ID, fed in as a
            // client would receive them.
            SNetwork.SNet.Replication.ReceiveBytes(CustomLevelProgression.Networking.NET.GetBytesFromPacket(state, SNetwork.SNet.Master.PlayerAgent.GetReplicator().Key, packet.ID));
            // The puzzle takes on the received status.
            Assert.Equal(RundownExperiment.Objectives.B2TerminalPuzzleStatus.FinishedAllRounds, puzzle.CurrentState.status);
        }

        [Fact]
        public void LogUpload78SolvesWithTheOversizedLogAfterTheUpload()
        {
            Build(78);
            var logs = objective.GetLocalLogs();
            // Five logs on the objective terminal.
            Assert.Equal(5, logs.Count);
            // Single: exactly one log is marked too large for preview, and it is the right one.
            var right = logs.Keys.Single(k => logs[k].FileContent.Contains("TOO LARGE FOR PREVIEW"));
            var wrong = logs.Keys.First(k => k != right);
            var text = WardenObjectiveManager.Current.m_textFragmentInputs[LG_LayerType.MainLayer];
            // The objective needs one terminal, whose key is shown in orange before it is solved.
            Assert.Equal(("1", $"<color=orange>{objective.ItemKey}</color>"), (text[eWardenTextFragment.TerminalsRequiredToSolve], text[eWardenTextFragment.ExtractItemsCollected]));

            // Uploading a wrong log gives an error.
            Assert.Contains("AN ERROR OCCURRED WHILST UPLOADING", Type("UPLOAD " + wrong));
            Seconds(15);
            // The right log uploads even when typed in lower case.
            Assert.Contains("Successfully uploaded", Type("UPLOAD " + right.ToLower()));
            Seconds(5);
            // Five seconds after the upload message the item is still not solved.
            Assert.False(objective.ObjectiveItemSolved);
            // Uploaded again before the first upload ends, the log solves once, after both.
            Type("UPLOAD " + right);
            // Six seconds into the second upload the item is still not solved; it is solved 10 s
            // later.
            Seconds(6);
            Assert.False(objective.ObjectiveItemSolved);
            Seconds(10);
            Assert.True(objective.ObjectiveItemSolved);
            Assert.Equal("1", text[eWardenTextFragment.ExtractTerminalsSolvedCount]);
            // Two uploads give a single PlaceItem interaction.
            Assert.Single(WardenObjectiveManager.Current.m_interactions, i => i.type == eWardenObjectiveInteractionType.PlaceItem);
            Assert.Contains($"<s>{objective.ItemKey}</s>", text[eWardenTextFragment.ExtractItemsCollected]);
            Assert.Equal(eWardenObjectiveInteractionType.PlaceItem, WardenObjectiveManager.Current.m_interactions.Last().type);
        }

        /// <summary>
        /// Tier C's first level: the reactor in Zone_2 (of the main layer, or of another layer whose objective it is),
        /// and Zone_3, behind a security door from Zone_0, with a terminal; the game spawns the reactor on the floor,
        /// then builds the navigation info.
        /// </summary>
        private RundownExperiment.Objectives.C1.C1ReactorPuzzle BuildReactor(LG_LayerType reactorLayer = LG_LayerType.MainLayer)
        {
            // Objective type 101 with ID 0, placed in Zone_2 of TierC's first expedition.
            Generate(0, (eWardenObjectiveType)101, eLocalZoneIndex.Zone_2, eRundownTier.TierC, 0);
            Builder.CurrentFloor = new GameObject("Floor").AddComponent<LG_Floor>();
            layer = new LG_Layer { m_type = LG_LayerType.MainLayer };
            Builder.CurrentFloor.m_layers.Add(layer);
            for (int i = 0; i < 4; i++)
            {
                // Zones 0 to 3 get the numbers 200 plus their index.
                layer.AddZone((eLocalZoneIndex)i, 200 + i).transform.SetParent(Builder.CurrentFloor.transform, true);
            }
            var zone3 = layer.m_zonesByLocalIndex[eLocalZoneIndex.Zone_3];
            // Zone_3 sits behind a door from Zone_0 and gets a terminal marker; Upload reads
            // REACTOR_RESULTS.LOG from a terminal when a round's code is kept in one.
            SecurityDoor(layer.m_zonesByLocalIndex[eLocalZoneIndex.Zone_0], eLocalZoneIndex.Zone_3);
            LG_Factory.InjectJob(new LG_FunctionMarkerBuilder { m_node = zone3.m_areas[0].m_courseNode, m_function = ExpeditionFunction.Terminal }, LG_Factory.BatchName.FunctionMarkers);

            var reactorZone = layer.m_zonesByLocalIndex[eLocalZoneIndex.Zone_2];
            if (reactorLayer != LG_LayerType.MainLayer)
            {
                var other = new LG_Layer { m_type = reactorLayer };
                Builder.CurrentFloor.m_layers.Add(other);
                reactorZone = other.AddZone(eLocalZoneIndex.Zone_2, 300);
                reactorZone.transform.SetParent(Builder.CurrentFloor.transform, true);
                // The other layer gets the same objective block as the main layer, and
                // C1ReactorInAnotherLayerIsThatLayersItem checks the item is counted for that
                // layer.
                WardenObjectiveManager.Current.m_activeWardenObjectives[reactorLayer] = WardenObjectiveManager.ActiveWardenObjective(LG_LayerType.MainLayer);
            }
            var reactor = new GameObject("Reactor").AddComponent<LG_WardenObjective_Reactor>();
            reactor.transform.SetParent(Builder.CurrentFloor.transform, true);
            reactor.SpawnNode = reactorZone.m_areas[0].m_courseNode;
            // Prefab, alignment and terminal item are set before SpawnedOnFloor; afterwards the
            // reactor has the terminal Type uses by default.
            reactor.m_terminalPrefab = new GameObject("ReactorTerminal");
            reactor.m_terminalAlign = reactor.transform;
            reactor.m_terminalItemComp = reactor.gameObject.AddComponent<iTerminalItem>();
            reactor.SpawnedOnFloor();
            LG_Factory.InjectJob(new LG_GenerateNavigationInfoJob(), LG_Factory.BatchName.Nav);
            LG_Factory.BuildJobs();

            GameStateManager.ChangeState(eGameStateName.ReadyToStopElevatorRide);
            GameStateManager.ChangeState(eGameStateName.InLevel);
            // Commands typed without a terminal now go to the reactor's terminal.
            objective = reactor.m_terminal;
            // The puzzle component on the reactor's object.
            return reactor.GetComponent<RundownExperiment.Objectives.C1.C1ReactorPuzzle>();
        }

        /// <summary>
        /// Reads the round's code and address where the reactor shows them, and uploads them on its upload terminal.
        /// </summary>
        private string Upload(RundownExperiment.Objectives.C1.C1ReactorPuzzle reactor, bool rightCode)
        {
            // The round decides where its code is shown.
            var round = reactor.CurrentRound;
            var message = GuiManager.InteractionLayer.m_message;
            // All orange values in the interaction message, in order; the last one is the upload
            // terminal's key.
            var shown = Regex.Matches(message, "<color=orange>([^<]+)</color>").Select(m => m.Groups[1].Value).ToList();
            string code, ip;
            // When the code is in a terminal, the first value is that terminal's key and its log
            // holds the code and address; otherwise the message shows the code first and the
            // address second.
            if (round.Code.IsCodeInTerminal)
            {
                var log = ((LG_ComputerTerminal)layer.m_zones.SelectMany(z => z.TerminalsSpawnedInZone.ToArray()).Single(t => t.ItemKey == shown[0])).GetLocalLogs()["REACTOR_RESULTS.LOG"].FileContent;
                code = Regex.Match(log, "Result Code: <color=orange>(\\w+)</color>").Groups[1].Value;
                // The address is matched from digits and dots.
                ip = Regex.Match(log, "Upload to: <color=orange>([\\d.]+)</color>").Groups[1].Value;
            }
            else
            {
                (code, ip) = (shown[0], shown[1]);
            }
            var uploadTerminal = UnityEngine.Object.FindObjectsOfType<LG_ComputerTerminal>().Single(t => t.ItemKey == shown[^1]);
            // A wrong upload sends the literal word wrong in place of the code.
            Type($"REACTOR_UPLOAD {ip} {(rightCode ? code : "wrong")}", uploadTerminal);
            // Eight seconds, 16 ticks, for the upload to answer.
            Seconds(8);
            return string.Join("\n", uploadTerminal.m_command.m_outputLines);
        }

        [Fact]
        public void C1ReactorRunsTheSettingsRoundsToSolved()
        {
            var reactor = BuildReactor();
            // Two rounds, with Zone_3 as the valid zone, 5 s of prep, 60 s of verification and a 2
            // s connect time.
            Assert.Equal(2, reactor.TotalRounds);
            Assert.Equal(eLocalZoneIndex.Zone_3, reactor.Settings.ReactorSettings.ValidZones[0].ZoneIndex);
            Assert.Equal((5f, 60f, 2f), (reactor.Settings.ReactorSettings.Rounds[0].PrepSettings.Time, reactor.Settings.ReactorSettings.Rounds[0].VerificationSettings.Time, reactor.Settings.ReactorSettings.Rounds[0].VerificationSettings.ConnectTime));
            // Zone_3's door is closed before startup.
            Assert.Equal(eDoorStatus.Closed, doors[eLocalZoneIndex.Zone_3].m_sync.GetCurrentSyncState().status);
            var light = new GameObject("Light").AddComponent<LG_Light>();
            light.gameObject.AddComponent<LG_LightAnimator>();

            Assert.Contains("Initiating reactor startup", Type("REACTOR_STARTUP"));
            Assert.Equal(RundownExperiment.Objectives.C1.eC1ReactorStatus.Prep, reactor.Status);
            // Round start unlocks the door into the code's zone.
            Assert.NotEqual(eDoorStatus.Closed, doors[eLocalZoneIndex.Zone_3].m_sync.GetCurrentSyncState().status);
            // 5 s of prep and 10 of warm-up: a slow frame's overrun is taken off the next state.
            for (int i = 0; i < 5; i++)
            {
                // Five 3 s ticks make 15 s: prep ends 1 s into the second tick, and that second
                // counts towards warm-up, so the fifth tick reaches Waves.
                EngineLoop.Tick(3f);
            }
            Assert.Equal(RundownExperiment.Objectives.C1.eC1ReactorStatus.Waves, reactor.Status);
            Seconds(1);
            // One second into the waves, a wave with settings 48 and population 1 has been
            // started.
            Assert.Equal((48u, 1u), (Mastermind.Mastermind.Current.m_events.Values.Last().m_settingsID, Mastermind.Mastermind.Current.m_events.Values.Last().m_populationID));
            Seconds(21);
            // After 22 more seconds, verification has begun.
            Assert.Equal(RundownExperiment.Objectives.C1.eC1ReactorStatus.Verification, reactor.Status);
            // The verification's light sequence fades the lights in 2 s.
            Seconds(2);
            // Two seconds into verification the animated light is at 0.3.
            Assert.Equal(0.3f, light.m_intensity, 3);

            // A wrong code is refused, and the same round then accepts the right one and moves to
            // round index 1.
            Assert.Contains("UNKNOWN DEBUG CODE", Upload(reactor, rightCode: false));
            Assert.Contains("VALIDATED DEBUG CODE", Upload(reactor, rightCode: true));
            Assert.Equal(1, reactor.RoundIndex);

            // 36 s later the second round is in verification.
            Seconds(36);
            Assert.Equal(RundownExperiment.Objectives.C1.eC1ReactorStatus.Verification, reactor.Status);
            Assert.Contains("VALIDATED DEBUG CODE", Upload(reactor, rightCode: true));
            Assert.True(reactor.Solved);
            // The last interaction reported is ActivateProximitySensor.
            Assert.Equal(eWardenObjectiveInteractionType.ActivateProximitySensor, WardenObjectiveManager.Current.m_interactions.Last().type);
        }

        [Fact]
        public void C1ReactorInAnotherLayerIsThatLayersItem()
        {
            // Builds the reactor in the secondary layer's Zone_2.
            BuildReactor(LG_LayerType.SecondaryLayer);
            Assert.Single(WardenObjectiveManager.Current.m_objectiveItemCollection[LG_LayerType.SecondaryLayer]);
            Assert.Empty(WardenObjectiveManager.Current.m_objectiveItemCollection[LG_LayerType.MainLayer]);
        }

        [Fact]
        public void C1ReactorFailsWhenTheVerificationTimesOut()
        {
            // The level played a second time in the session has only its own reactor's item.
            BuildReactor();
            // Tears down the first build before the same level is built again.
            Leave();
            var reactor = BuildReactor();
            // Only this build's reactor item is counted.
            Assert.Single(WardenObjectiveManager.Current.m_objectiveItemCollection[LG_LayerType.MainLayer]);
            WardenObjectiveManager.UpdateObjectiveItemCollectionTextFragment(LG_LayerType.MainLayer);
            // The list names the item C1 Reactor Puzzle.
            Assert.Equal("C1 Reactor Puzzle", WardenObjectiveManager.Current.m_textFragmentInputs[LG_LayerType.MainLayer][eWardenTextFragment.SecondaryList]);
            Type("REACTOR_STARTUP");
            // 37 s to reach verification plus 61 s, past its 60 s limit: 98 s, or 196 ticks.
            Seconds(37 + 61);
            Assert.Equal(RundownExperiment.Objectives.C1.eC1ReactorStatus.Failed, reactor.Status);
            // The connected reactor has posted the power-down event.
            Assert.Contains(AK.EVENTS.REACTOR_POWER_DOWN, reactor.ConnectedReactor.m_sound.m_postedEvents);
            Assert.False(reactor.Solved);
        }
    }
}
