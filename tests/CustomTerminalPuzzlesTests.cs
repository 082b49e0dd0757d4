/*
 * Tests the terminal puzzle plug-in. A puzzle type registered for a warden objective ID is placed
 * on a terminal by the distribution job, tracked as an extended terminal, updated each frame and
 * solved through its own command. The static constructor registers SolvePuzzle for objective 7005
 * once for the process. Each test gets a new WardenObjectiveManager, and Dispose returns to Lobby,
 * which clears the tracked terminals. BuildLayer makes the objective active, adds its zone
 * placements, builds a two-zone main layer and runs the distribution job.
 */
using System;
using System.Linq;
using Fendavex.CustomTerminalPuzzles;
using GameData;
using LevelGeneration;
using Xunit;

namespace Fendavex.Tests
{
    [Collection(GameCollection.Name)]
    public class CustomTerminalPuzzlesTests : IDisposable
    {
        // Stands for a calling plug-in's puzzle: one command that solves it.
        public sealed class SolvePuzzle : TerminalPuzzle
        {
            /// <summary>
            /// Updates counts per-frame Update calls. Param records the first parameter the solve
            /// command received.
            /// </summary>
            public int Updates;
            public string Param;

            /// <summary>
            /// The base Setup runs first so that the terminal used by AddCustomCommand is
            /// available.
            /// </summary>
            public override void Setup()
            {
                base.Setup();
                terminal.AddCustomCommand(new SolveCommand(this));
            }

            public override void Update() => Updates++;

            private sealed class SolveCommand : TerminalCommand
            {
                private readonly SolvePuzzle puzzle;

                /// <summary>
                /// Command ID 200 under the name "SOLVE_IT". Input is matched case-insensitively,
                /// as the lowercase "solve_it" in the test shows.
                /// </summary>
                public SolveCommand(SolvePuzzle puzzle) : base(200, "SOLVE_IT", "Solves the puzzle") => this.puzzle = puzzle;

                public override void OnReceiveCommand(string inputLine, string param1, string param2)
                {
                    // Writing the output before OnPuzzleSolved gives the line order the test
                    // asserts. Solving then marks the terminal solved and adds it to the manager's
                    // solved items.
                    puzzle.Param = param1;
                    terminal.AddOutput("Solved.");
                    puzzle.OnPuzzleSolved();
                }
            }
        }

        static CustomTerminalPuzzlesTests() => CustomTerminalPuzzleHandler.RegisterCustomPuzzle<SolvePuzzle>(7005);

        public CustomTerminalPuzzlesTests() => WardenObjectiveManager.Current = new WardenObjectiveManager();

        public void Dispose() => GameStateManager.ChangeState(eGameStateName.Lobby);

        private static LG_Layer BuildLayer(uint objectiveID, params eLocalZoneIndex[] placements)
        {
            var objective = new WardenObjectiveDataBlock { persistentID = objectiveID, Type = (eWardenObjectiveType)100 };
            WardenObjectiveManager.Current.m_activeWardenObjectives[LG_LayerType.MainLayer] = objective;
            var expedition = new ExpeditionInTierData();
            // Each placement becomes its own placement list holding a single entry, so several
            // zones can be requested at once.
            foreach (var placement in placements)
            {
                expedition.MainLayerData.ObjectiveData.ZonePlacementDatas.Add(new() { new ZonePlacementData { LocalIndex = placement } });
            }
            RundownManager.SetActiveExpedition(new pActiveExpedition { tier = eRundownTier.TierB, expeditionIndex = 1 }, expedition);

            var layer = new LG_Layer { m_type = LG_LayerType.MainLayer };
            layer.AddZone(eLocalZoneIndex.Zone_1, 11);
            // Zone 1 gets number 11 and zone 2 gets number 12. Zone 2 also gets two logs, but only
            // the named NOTE.LOG reaches the placed terminal.
            layer.AddZone(eLocalZoneIndex.Zone_2, 12).m_localTerminalLogFiles.AddRange(new[]
            {
                new TerminalLogFileData { FileName = "NOTE.LOG", FileContent = "note" },
                new TerminalLogFileData { FileName = "", FileContent = "unnamed" }
            });
            // The distribution job is queued in the Distribution batch, and BuildJobs runs it at
            // once.
            LG_Factory.InjectJob(new LG_Distribute_WardenObjective(layer), LG_Factory.BatchName.Distribution);
            LG_Factory.BuildJobs();
            return layer;
        }

        [Fact]
        public void PuzzleOnThePlacedTerminalIsSolvedByItsCommand()
        {
            // A Zone_2 placement spawns a terminal in the second zone only. That terminal is
            // flagged as the objective, and its item key and "ZONE_12" fill the objective's name
            // and location text fragments.
            var layer = BuildLayer(7005, eLocalZoneIndex.Zone_2);
            Assert.Empty(layer.m_zones[0].TerminalsSpawnedInZone);
            var terminal = Assert.Single(layer.m_zones[1].TerminalsSpawnedInZone);
            var puzzle = Assert.IsType<SolvePuzzle>(ExtendedTerminal.GetTerminal(terminal.Pointer).Puzzle);
            Assert.True(terminal.m_isWardenObjective);
            Assert.Equal(new[] { "NOTE.LOG" }, terminal.GetLocalLogs().Keys.ToArray());
            var manager = WardenObjectiveManager.Current;
            Assert.Equal(terminal.Pointer, Assert.Single(manager.m_objectiveItemCollection[LG_LayerType.MainLayer]).Pointer);
            Assert.Equal(terminal.ItemKey, manager.m_textFragmentInputs[LG_LayerType.MainLayer][eWardenTextFragment.ObjectiveItemName]);
            Assert.Equal("ZONE_12", manager.m_textFragmentInputs[LG_LayerType.MainLayer][eWardenTextFragment.ObjectveItemLocation]);

            // Two frames produce two Update calls on the puzzle.
            GameBoot.Frames(2);
            Assert.Equal(2, puzzle.Updates);

            // The output is the echoed input, "Solved." and an empty line. Parameter "now" is
            // passed through, and one positive execute sound is posted.
            terminal.m_command.EvaluateInput("solve_it now");
            Assert.Equal(new[] { "> solve_it now", "Solved.", "" }, terminal.m_command.m_outputLines);
            Assert.Equal("now", puzzle.Param);
            Assert.Equal(new[] { AK.EVENTS.TERMINAL_EXECUTE_POSITIVE }, terminal.m_sound.m_postedEvents);
            Assert.True(terminal.ObjectiveItemSolved);
            Assert.Equal(terminal.Pointer, Assert.Single(manager.m_solvedItems).Pointer);
        }

        [Fact]
        public void UnregisteredObjectiveIsLeftToTheGame()
        {
            // Objective 7006 has no registered puzzle, so the terminal still spawns but is neither
            // tracked nor flagged.
            var layer = BuildLayer(7006, eLocalZoneIndex.Zone_2);
            var terminal = Assert.Single(layer.m_zones[1].TerminalsSpawnedInZone);
            Assert.Null(ExtendedTerminal.GetTerminal(terminal.Pointer));
            Assert.False(terminal.m_isWardenObjective);
        }

        [Fact]
        public void PlacementWithNoZoneOfTheLayerIsSkipped()
        {
            // Zone_5 does not exist in this layer, so that placement is skipped, while the Zone_1
            // placement still gets its terminal.
            var layer = BuildLayer(7005, eLocalZoneIndex.Zone_5, eLocalZoneIndex.Zone_1);
            Assert.Single(layer.m_zones[0].TerminalsSpawnedInZone);
            Assert.Empty(layer.m_zones[1].TerminalsSpawnedInZone);
        }

        [Fact]
        public void CommandOnAnUntrackedTerminalReachesTheGame()
        {
            // This terminal was never placed by the plug-in. Command 200 is added directly, and
            // evaluating it only echoes the input without posting any sound.
            var terminal = new UnityEngine.GameObject().AddComponent<LG_ComputerTerminal>();
            terminal.Setup();
            terminal.m_command.AddCommand((TERM_Command)200, "SOLVE_IT", "");
            terminal.m_command.EvaluateInput("SOLVE_IT");
            Assert.Equal(new[] { "> SOLVE_IT" }, terminal.m_command.m_outputLines);
            Assert.Empty(terminal.m_sound.m_postedEvents);
        }

        [Fact]
        public void EnteringTheLobbyClearsTrackedTerminals()
        {
            // A build registers one tracked terminal, and entering Lobby empties the list.
            BuildLayer(7005, eLocalZoneIndex.Zone_1);
            Assert.NotEmpty(ExtendedTerminal.GetExtendedTerminals());
            GameStateManager.ChangeState(eGameStateName.Lobby);
            Assert.Empty(ExtendedTerminal.GetExtendedTerminals());
        }
    }
}
