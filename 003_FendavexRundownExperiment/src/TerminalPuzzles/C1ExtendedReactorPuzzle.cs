/*
 * Runs a multi-round reactor sequence from a terminal as a small state machine. REACTOR_STARTUP
 * activates a security scan, and solving the scan moves the reactor from None to Startup. Startup
 * warms up and hands over to Waves. In VerifyAndUpload, players read a code and IP from one
 * terminal's log and send them with REACTOR_UPLOAD from another terminal. A correct upload calls
 * NextRound, which starts the next round's Startup or, after the last round, raises the solve
 * event and returns to None. Round settings come from a cached text data block of JSON when
 * present, or a built-in single round otherwise, and Setup picks each round's two terminals by
 * seeded zone weights.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ChainedPuzzles;
using Fendavex.CustomTerminalPuzzles;
using GameData;
using LevelGeneration;
using UnityEngine;

namespace Fendavex.RundownExperiment.TerminalPuzzles
{
    public class C1ExtendedReactorPuzzle : TerminalPuzzle
    {
        public AIGraph.AIG_CourseNode Node => terminal.SpawnNode;
        private ChainedPuzzleInstance chainedPuzzle;
        
        /// <summary>
        /// Sound source at the terminal's position; the states post the reactor power parameter and
        /// alarm through it.
        /// </summary>
        public CellSoundPlayer m_sound;

        public List<C1ReactorRound> rounds;

        public int CurrentRound => currentRound;
        public int MaxRounds => rounds.Count;

        // States
        public List<C1R_Base> states;
        /// <summary>
        /// This index is cast to and from C1RStateName, so the list order in Setup must match the
        /// enum's numeric values. It starts at 0 without Enter ever being called for that state.
        /// </summary>
        private int currentStateIndex;
        /// <summary>
        /// Null for an index outside the list, which ChangeState tolerates through its
        /// null-conditional calls.
        /// </summary>
        public C1R_Base CurrentState => (currentStateIndex >= 0 && currentStateIndex < states.Count) ? states[currentStateIndex] : null;
        public C1RStateName CurrentStateName => (C1RStateName)currentStateIndex;
        /// <summary>
        /// Exits the old state before the index changes and enters the new one after, since states
        /// start their timers and GUI in Enter.
        /// </summary>
        public void ChangeState(C1RStateName state)
        {
            CurrentState?.Exit();
            currentStateIndex = (int)state;
            CurrentState?.Enter();
        }
        
        // Rounds
        private int currentRound;
        private int currentTemp;
        public void NextRound()
        {
            // Only a round finishing from VerifyAndUpload advances, so a call made in any other
            // state is ignored.
            if (CurrentStateName == C1RStateName.VerifyAndUpload)
            {
                currentRound++;
                // With two rounds, finishing round 0 moves to round 1 and Startup; finishing round
                // 1 makes currentRound 2, equal to the count, so the puzzle is solved.
                if (currentRound >= rounds.Count)
                {
                    OnPuzzleSolved?.Invoke();
                    ChangeState(C1RStateName.None);
                    return;
                }
                ChangeState(C1RStateName.Startup);
            }
        }
        /// <summary>
        /// These index rounds by currentRound, so they hold only while currentRound is below the
        /// round count.
        /// </summary>
        public List<C1ReactorWave> GetRoundWaves() => rounds[currentRound].waves;
        public float GetRoundWaveTime() => rounds[currentRound].waveTime;
        public C1ReactorRound GetCurrentRound() => rounds[currentRound];

        public override void Setup()
        {
            base.Setup();
            m_sound = new CellSoundPlayer(terminal.m_position);
            
            rounds = new List<C1ReactorRound>();
            states = new List<C1R_Base>
            {
                new C1R_None(this),
                new C1R_Startup(this),
                new C1R_Waves(this),
                new C1R_VerifyAndUpload(this)
            };

            // The data block key is the hash code of the C1_Rounds constant text; with no such
            // block a single built-in round is added instead.
            if (TextDataBlock.s_cachedBlocks.ContainsKey(C1ReactorRound.C1_Rounds.GetHashCode()))
            {
                Console.WriteLine("Loading C1 rounds from terminal serial!");
                try
                {
                    var json = TextDataBlock.s_cachedBlocks[C1ReactorRound.C1_Rounds.GetHashCode()].Text;

                    // Keeps only the span from the first "[" to the last "]", e.g. "text [ {...} ]
                    // more" becomes "[ {...} ]".
                    if (json.Contains("[") && json.Contains("]"))
                        json = json.Substring(json.IndexOf("["), (json.LastIndexOf("]")+1) - json.IndexOf("["));


                    rounds = Newtonsoft.Json.JsonConvert.DeserializeObject<List<C1ReactorRound>>(json);
                }
                catch (System.Exception ex)
                {
                    // On failure, rounds stays the empty list created above, so MaxRounds is 0.
                    Console.WriteLine("json deserialization error: " + ex.ToString());
                }
            }
            else
                rounds.Add(new C1ReactorRound(60, 90)
                {
                    codeWeights = new List<ZonePlacementData>()
                    {
                        new ZonePlacementData()
                        {
                            // Built-in round: code terminal in local zone 3 and upload terminal in
                            // zone 4, both weighted only toward the zone's middle.
                            LocalIndex = eLocalZoneIndex.Zone_3,
                            Weights = new ZoneWeightGroup()
                            {
                                Start = 0,
                                Middle = 500,
                                End = 0
                            }
                        }
                    },
                    uploadWeights = new List<ZonePlacementData>()
                    {
                        new ZonePlacementData()
                        {
                            LocalIndex = eLocalZoneIndex.Zone_4,
                            Weights = new ZoneWeightGroup()
                            {
                                Start = 0,
                                Middle = 500,
                                End = 0
                            }
                        }
                    },
                    waves = new List<C1ReactorWave>()
                    {
                        new C1ReactorWave(3, 53)
                        {
                            // A MaxSpawnTime of zero or below lets the wave run until it is
                            // stopped or the session ends.
                            Delay = 5,
                            MaxSpawnTime = -1
                        }
                    }
                });
            
            terminal.AddCustomCommand(new ReactorStartupCommand(this));
            chainedPuzzle = ChainedPuzzleManager.CreatePuzzleInstance(4, terminal.SpawnNode.m_area, terminal.m_wardenObjectiveSecurityScanAlign.position, terminal.m_wardenObjectiveSecurityScanAlign);
            // Combined with any existing handler. It only starts Startup from None, so a scan
            // solve while a round is running changes nothing.
            chainedPuzzle.OnPuzzleSolved = (Il2CppSystem.Action)((Il2CppSystem.MulticastDelegate)chainedPuzzle.OnPuzzleSolved).CombineImpl((Il2CppSystem.Action)new System.Action(() =>
            {
                if (CurrentStateName == C1RStateName.None)
                {
                    ChangeState(C1RStateName.Startup);
                }
            }));

            for (int i = 0; i < rounds.Count; i++)
            {
                C1ReactorRound round = rounds[i];

                // Picks one code and one upload placement per round with separately tagged seeded
                // draws; the same tags seed the terminal picks below.
                var codeWeight = round.codeWeights[Builder.SessionSeedRandom.Range(0, round.codeWeights.Count, "CODE_TERMINAL")];
                var uploadWeight = round.uploadWeights[Builder.SessionSeedRandom.Range(0, round.uploadWeights.Count, "UPLOAD_TERMINAL")];

                LG_ComputerTerminal codeTerm = null;
                LG_ComputerTerminal uploadTerm = null;

                LG_Zone codeZone = null;
                if (Builder.CurrentFloor.TryGetZoneByLocalIndex(LG_LayerType.MainLayer, codeWeight.LocalIndex, ref codeZone))
                {
                    LG_DistributeItem distr = null;
                    AIGraph.AIG_CourseNode course = null;
                    LG_DistributionJobUtils.TryGetExistingZoneFunctionDistribution(codeZone, ExpeditionFunction.ComputerTerminal, Builder.SessionSeedRandom.Value("CODE_TERMINAL"), codeWeight.Weights, ref distr, ref course, false, "");
                    // distr stays null if no distribution is found, and the terminal stays unset.
                    var term = distr?.TryCast<LG_ComputerTerminal>();
                    if (term != null)
                    {
                        codeTerm = term;
                    }
                }


                LG_Zone uploadZone = null;
                if (Builder.CurrentFloor.TryGetZoneByLocalIndex(LG_LayerType.MainLayer, uploadWeight.LocalIndex, ref uploadZone))
                {
                    LG_DistributeItem distr = null;
                    AIGraph.AIG_CourseNode course = null;
                    LG_DistributionJobUtils.TryGetExistingZoneFunctionDistribution(uploadZone, ExpeditionFunction.ComputerTerminal, Builder.SessionSeedRandom.Value("UPLOAD_TERMINAL"), uploadWeight.Weights, ref distr, ref course, false, "");
                    var term = distr?.TryCast<LG_ComputerTerminal>();
                    if (term != null)
                    {
                        uploadTerm = term;
                    }
                }


                // The upload terminal is passed first. Either terminal may be null if no zone or
                // terminal was found; Setup also draws the round's code and IP.
                round.Setup(uploadTerm, codeTerm);
            }
        }
        public int failedRound = -1;


        private class ReactorStartupCommand : TerminalCommand
        {
            public ReactorStartupCommand(C1ExtendedReactorPuzzle reactor) : base(60, "REACTOR_STARTUP", "INITIATE THE REACTOR STARTUP SEQUENCE")
            {
                this.reactor = reactor;
            }

            C1ExtendedReactorPuzzle reactor;

            public override void OnReceiveCommand(string inputLine, string param1, string param2)
            {
                // Acts only when the reactor is idle and the scan is not already running, so
                // repeating the command does not restart it.
                if (reactor.CurrentStateName == C1RStateName.None && !reactor.chainedPuzzle.IsActive)
                {
                    terminal.AddOutput("");
                    terminal.AddOutput("<color=orange>NOTICE: ONLY AUTHORIZED PERSONNEL MAY COMMENCE A REACTOR STARTUP</color>");
                    terminal.AddOutput("> Verify your identity");

                    reactor.chainedPuzzle.AttemptInteract(eChainedPuzzleInteraction.Activate);
                }
            }
        }
        /// <summary>
        /// Added to each round's upload terminal; checks the entered IP and code against that
        /// round's values in a timed coroutine.
        /// </summary>
        public class ReactorUploadCommand : TerminalCommand
        {
            private string code;
            private string ip;
            /// <summary>
            /// processing blocks overlapping attempts while the coroutine runs; validated blocks
            /// every upload after a success.
            /// </summary>
            private bool processing;
            private bool validated;
            private C1ExtendedReactorPuzzle reactor;
            public ReactorUploadCommand(C1ExtendedReactorPuzzle reactor, string code, string ip) : base(61, "REACTOR_UPLOAD", "UPLOAD REACTOR VERIFICATION RESULTS")
            {
                this.reactor = reactor;
                this.code = code;
                this.ip = ip;
            }

            IEnumerator ReceiveCommand(string enteredIP, string enteredCode)
            {
                terminal.AddOutput("");
                terminal.AddOutput(TerminalLineType.SpinningWaitNoDone, "<color=orange>Connecting</color>", 5f);
                yield return new WaitForSeconds(5f);
                // Each stage waits 5 seconds to match its spinner, and a wrong IP ends the attempt
                // before the code is checked.
                if (enteredIP.ToLower() == ip)
                {
                    terminal.AddOutput("<b>Connected</b>");
                    terminal.AddOutput("");
                    terminal.AddOutput(TerminalLineType.SpinningWaitNoDone, "Uploading code", 5f);
                    yield return new WaitForSeconds(5f);
                    if (code.ToLower() == enteredCode.ToLower())
                    {
                        terminal.AddOutput("");
                        terminal.AddOutput("Code successfully uploaded (200 POST " + ip + "/verify)");

                        validated = true;
                        // NextRound only advances in VerifyAndUpload, so a correct upload after
                        // the timer has already failed the round does nothing.
                        reactor.NextRound();
                    }

                    else
                    {
                        terminal.AddOutput("");
                        terminal.AddOutput("<color=red>Invalid verification code (401 POST " + ip + "/verify)</color>");
                    }
                }
                else
                {
                    terminal.AddOutput("<color=red>Failed to connect to given IP</color>");
                }
                // Reset on every path so the player can retry after a wrong IP or code.
                processing = false;
            }
            public override void OnReceiveCommand(string inputLine, string param1, string param2)
            {
                if (!processing && !validated)
                {
                    if (string.IsNullOrEmpty(param1) || string.IsNullOrEmpty(param2))
                    {
                        terminal.AddOutput("Usage");
                        terminal.AddOutput("<indent=20%>REACTOR_UPLOAD <noparse><ip> <code></noparse></indent>");
                        terminal.AddOutput("<indent=40%><b>ip</b> - The IP Address to upload the code to</indent>");
                        terminal.AddOutput("<indent=40%><b>code</b> - The verification code</indent>");
                        terminal.AddOutput("");
                    }
                    else
                    {
                        processing = true;
                        // Runs on the coroutine handler because both checks wait on game time.
                        Utils.CoroutineHandler.Add(ReceiveCommand(param1, param2));
                    }
                }
            }
        }
    }
}
