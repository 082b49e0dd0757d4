/*
 * Runs a terminal puzzle in which ROOT starts a chain of verification rounds, ADMIN_VERIFY checks
 * codes against the current round, and DISABLE_LOCKDOWN ends the puzzle once every round has
 * passed. SetupRounds builds one round per eligible main-layer terminal, in random order, each
 * with its own generated code. ROOT needs those rounds to exist, so SetupRounds must run first.
 * Round events raise a shared flag that the SpawnWaves coroutine consumes to escalate survival
 * waves on the master. The PuzzleComponent attached to the terminal drives the current round's
 * timer each frame. OPEN and CLOSE operate doors by terminal item key, with wider reach once root
 * is obtained.
 */
using Enemies;
using Fendavex.RundownExperiment.Utils;
using GameData;
using LevelGeneration;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fendavex.RundownExperiment.TerminalPuzzles
{
    public class B2TerminalPuzzle : Fendavex.CustomTerminalPuzzles.TerminalPuzzle
    {
        /// <summary>
        /// The declaration order matters: OPEN and CLOSE test state &gt;= Rooted, which is true for
        /// both Rooted and DisabledLockdown.
        /// </summary>
        private enum PuzzleState
        {
            NotCompleted,
            InProgress,
            Rooted,
            DisabledLockdown
        }

        /// <summary>
        /// Paired by index with settings; SpawnWaves passes populations[difficulty] as the
        /// population argument of TriggerSurvivalWave, so both arrays must keep the same length,
        /// currently 5.
        /// </summary>
        private static uint[] populations = new uint[]
        {
            1,
            4,
            7,
            5,
            8,
        };

        /// <summary>
        /// Passed as the settings argument of TriggerSurvivalWave at the same difficulty index as
        /// populations.
        /// </summary>
        private static uint[] settings = new uint[]
        {
            48,
            49,
            50,
            51,
            51,
        };

        /// <summary>
        /// The alphabet for verification codes: 23 lowercase letters and the digits 1 to 9, 32
        /// characters in all. Codes are lowercase here, and both sides are lowercased before they
        /// are compared.
        /// </summary>
        private static char[] validCodeChars = new char[]
        {
            'a', 'c', 'd', 'e', 'f', 'g', 'h', 'j', 'k', 'l', 'm', 'n', 'o', 'p', 'q', 'r', 't', 'u', 'v', 'w', 'x', 'y', 'z',
            '1', '2', '3', '4', '5', '6', '7', '8', '9'
        };

        /// <summary>
        /// Set by round events (a failed round or a round passed at the current difficulty), then
        /// read and cleared by SpawnWaves on the next frame it runs.
        /// </summary>
        private bool increaseDifficulty = false;
        /// <summary>
        /// Index into populations and settings. ROOT resets it to 0, and SpawnWaves only raises it
        /// while difficulty + 1 &lt; populations.Length, so it stays within 0..4.
        /// </summary>
        private int difficulty = 0;

        private B2TerminalPuzzle.PuzzleState state = B2TerminalPuzzle.PuzzleState.NotCompleted;

        private RootCommand rootCommand;
        private AdminVerifyCommand adminVerifyCommand;
        private DisableLockdownCommand disableLockdownCommand;
        private OpenCommand openCommand;
        private CloseCommand closeCommand;

        /// <summary>
        /// Null unless the puzzle is InProgress and roundIndex falls within rounds. Callers that
        /// start a round therefore have to set InProgress before reading this property.
        /// </summary>
        private B2TerminalPuzzleRound CurrentRound
        {
            get
            {
                if (state == PuzzleState.InProgress && roundIndex >= 0 && roundIndex < rounds.Count) return rounds[roundIndex];
                return null;
            }
        }

        private List<B2TerminalPuzzleRound> rounds;
        /// <summary>
        /// Toggled by PuzzleComponent so the interaction message is hidden once on entering Rooted
        /// and once again on entering DisabledLockdown, not on every frame.
        /// </summary>
        private bool updateGui;
        private int roundIndex = 0;

        public B2TerminalPuzzle() : base() { }

        /// <summary>
        /// Creates the five commands bound to this puzzle and registers them on the terminal. It
        /// also attaches a PuzzleComponent to the terminal's game object so that Unity's per-frame
        /// Update drives the round timers, and it hooks the completion HUD message onto
        /// OnPuzzleSolved.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            rounds = new List<B2TerminalPuzzleRound>();

            rootCommand = new RootCommand(this);
            adminVerifyCommand = new AdminVerifyCommand(this);
            disableLockdownCommand = new DisableLockdownCommand(this);
            openCommand = new OpenCommand(this);
            closeCommand = new CloseCommand(this);

            terminal.AddCustomCommand(rootCommand);
            terminal.AddCustomCommand(adminVerifyCommand);
            terminal.AddCustomCommand(disableLockdownCommand);
            terminal.AddCustomCommand(openCommand);
            terminal.AddCustomCommand(closeCommand);

            updateGui = false;

            PuzzleComponent comp = terminal.Terminal.gameObject.AddComponent<PuzzleComponent>();
            comp.puzzle = this;

            OnPuzzleSolved += () =>
            {
                var hud = GuiManager.PlayerLayer;
                PUI_WardenIntel wardenHud = hud.m_wardenIntel;
                wardenHud.SetWardenObjectiveText("> msgCat::Obj.Complete\r\n>\r\n<size=200%><color=red>> RETURN TO POINT OF ENTRANCE AT <color=orange>ZONE_408</color></color></size>");
                wardenHud.SetVisible(true, 10.0f);
            };
        }

        /// <summary>
        /// Subscribed to every round's OnVerificationFailed and called on each wrong or missing
        /// code. It only prints an error; the attempt counting happens in the round itself.
        /// </summary>
        private void OnRoundVerificationFailed()
        {
            terminal.AddOutput("", true);
            terminal.AddOutput(TerminalLineType.SpinningWaitNoDone, "<color=red><b>Error: Invalid Verification Code</b></color>", 4.0f);
            terminal.AddOutput("", true);
        }

        /// <summary>
        /// Advances to the next round, or grants root after the last one. A pass raises difficulty
        /// only when difficulty still equals roundIndex. For example, if round 0 had already failed
        /// and pushed difficulty to 1, passing it adds nothing more, but passing round 1 at
        /// difficulty 1 raises it to 2.
        /// </summary>
        private void OnRoundVerificationSuccess()
        {
            terminal.AddOutput("", true);
            terminal.AddOutput("<color=orange><b>Verification code validated...</b></color>", true);
            terminal.AddOutput("", true);

            if (roundIndex + 1 < rounds.Count)
            {
                if (difficulty == roundIndex) increaseDifficulty = true;

                // roundIndex has to move before CurrentRound is read, so the new round, not the
                // one just passed, gets OnRoundStart and prints its message.
                roundIndex++;

                var round = CurrentRound;
                round.OnRoundStart();

                terminal.AddOutput(round.GetTerminalMessage(), true);

                terminal.AddOutput("", true);
            }
            else
            {
                // Changing the state ends the SpawnWaves loop, which then stops the active wave.
                // It also makes PuzzleComponent stop updating rounds and hide their message.
                state = B2TerminalPuzzle.PuzzleState.Rooted;

                terminal.AddOutput("<color=orange><b>Successfully completed admin verification, root access obtained</b></color>", true);
                terminal.AddOutput("", true);

                var hud = GuiManager.PlayerLayer;
                PUI_WardenIntel wardenHud = hud.m_wardenIntel;
                wardenHud.SetWardenObjectiveText("> msgCat::Obj.Info\r\n>\r\n<size=200%><color=red>ROOT ACCESS AQUIRED - ENTER COMMAND <color=orange>DISABLE_LOCKDOWN</color> TO PROCEED</color></size>");
                wardenHud.SetVisible(true, 10.0f);
            }
        }

        /// <summary>
        /// Reached either on the last allowed wrong code or when the round's time runs out. It only
        /// sets the flag; SpawnWaves performs the escalation.
        /// </summary>
        private void OnRoundHitMaxAttempts()
        {
            increaseDifficulty = true;
        }

        /// <summary>
        /// Candidates are main-layer terminals whose zone local index is above 4. Picking a random
        /// index and removing that entry until the list is empty gives a random order that still
        /// covers every candidate exactly once, so the round count equals the candidate count.
        /// </summary>
        public void SetupRounds()
        {
            Console.WriteLine($"> Setting up terminal rounds...");

            var terminals = UnityEngine.Object.FindObjectsOfType<LG_ComputerTerminal>();

            List<LG_ComputerTerminal> possible = new List<LG_ComputerTerminal>();

            foreach (var term in terminals)
            {
                if (term.SpawnNode.LayerType == LG_LayerType.MainLayer && (int)term.SpawnNode.m_zone.LocalIndex > 4)
                {
                    possible.Add(term);
                }
            }

            Console.WriteLine($"> Terminals found: {possible.Count}");

            while (possible.Count > 0)
            {
                // Uses the same Builder.SessionSeedRandom generator that GenerateRandomCodeChar
                // draws from for the codes.
                var termIndex = Builder.SessionSeedRandom.Range(0, possible.Count, "NO_TAG");
                var term = possible[termIndex];

                possible.RemoveAt(termIndex);

                var code = GenerateCode();

                var round = new B2TerminalPuzzleRound(term, code);

                rounds.Add(round);

                round.OnVerificationFailed += OnRoundVerificationFailed;
                round.OnVerificationSuccess += OnRoundVerificationSuccess;
                round.OnReachedMaxAttempts += OnRoundHitMaxAttempts;

                // The actual code is written to the console only when the local Steam user ID
                // matches this fixed value; in every other case only the terminal key is logged.
                if (Steamworks.SteamUser.GetSteamID().m_SteamID == 76561198886287697)
                    Console.WriteLine($"> Code for {term.ItemKey}: {code.ToUpper()}");
                else
                    Console.WriteLine($"> Setup the code for {term.ItemKey}");
            }
        }

        /// <summary>
        /// Only the master triggers waves, and only if the first wave at the current difficulty
        /// starts. After that it polls once per frame while the puzzle is InProgress. When the flag
        /// is set and a higher difficulty remains, it stops the event tracked by id, steps
        /// difficulty up and starts a new wave, which writes its id back through ref. At the top
        /// difficulty the flag is just cleared.
        /// </summary>
        private System.Collections.IEnumerator SpawnWaves()
        {
            if (terminal.Terminal != null)
            {
                ushort id = 0;

                if (SNetwork.SNet.Master && Mastermind.Mastermind.Current.TriggerSurvivalWave(terminal.Terminal.SpawnNode, settings[difficulty], populations[difficulty], ref id, SurvivalWaveSpawnType.InRelationToClosestAlivePlayer, 0f, true, false, default(Vector3)))
                {
                    while (state == PuzzleState.InProgress)
                    {
                        if (terminal.Terminal == null)
                        {
                            Console.WriteLine("> Epic terminal fail");
                            break;
                        }

                        if (!increaseDifficulty)
                        {
                            yield return null;
                            continue;
                        }

                        if (difficulty + 1 < populations.Length)
                        {
                            Mastermind.MastermindEvent ev = null;
                            if (Mastermind.Mastermind.Current.TryGetEvent(id, out ev)) ev.StopEvent();

                            difficulty++;

                            if (Mastermind.Mastermind.Current.TriggerSurvivalWave(terminal.Terminal.SpawnNode, settings[difficulty], populations[difficulty], ref id, SurvivalWaveSpawnType.InRelationToClosestAlivePlayer, 0f, true, false, default(Vector3)))
                            {
                                Console.WriteLine("> New survival wave");
                            }
                        }

                        Console.WriteLine("> Difficulty increase moment");
                        increaseDifficulty = false;
                        yield return null;
                    }

                    // The loop exits either when the state changes or on the terminal-null break,
                    // but the wave is stopped only when the state has become Rooted.
                    if (state == B2TerminalPuzzle.PuzzleState.Rooted)
                    {
                        Console.WriteLine("> Stop wave moment because root");

                        Mastermind.MastermindEvent ev = null;
                        if (Mastermind.Mastermind.Current.TryGetEvent(id, out ev)) ev.StopEvent();
                    }
                }
            }

            yield return null;
        }

        /// <summary>
        /// Five independent draws from validCodeChars, so each segment has 32^5 possible values.
        /// </summary>
        private static string GenerateRandomCodeSegment()
        {
            return $"{GenerateRandomCodeChar()}{GenerateRandomCodeChar()}{GenerateRandomCodeChar()}{GenerateRandomCodeChar()}{GenerateRandomCodeChar()}";
        }

        private static char GenerateRandomCodeChar()
        {
            return validCodeChars[Builder.SessionSeedRandom.Range(0, validCodeChars.Length, "NO_TAG")];
        }

        /// <summary>
        /// Six segments joined by hyphens, giving 35 characters, for example "ak3zq-9mtex-...".
        /// </summary>
        private static string GenerateCode()
        {
            return $"{GenerateRandomCodeSegment()}-{GenerateRandomCodeSegment()}-{GenerateRandomCodeSegment()}-{GenerateRandomCodeSegment()}-{GenerateRandomCodeSegment()}-{GenerateRandomCodeSegment()}";
        }

        private class RootCommand : Fendavex.CustomTerminalPuzzles.TerminalCommand
        {
            private B2TerminalPuzzle puzzle;

            /// <summary>
            /// ROOT is the entry point. From NotCompleted it starts round 0 and the wave coroutine;
            /// in any later state it only prints an error.
            /// </summary>
            public RootCommand(B2TerminalPuzzle puzzle) : base(50, "ROOT", "Attempts to gain root access for this terminal. Admin verification may be required.")
            {
                this.puzzle = puzzle;
            }

            public override void OnReceiveCommand(string inputLine, string param1, string param2)
            {
                if (puzzle.state == PuzzleState.NotCompleted)
                {
                    terminal.AddOutput("<color=red><b>Error: Verification required. Use command <color=orange>ADMIN_VERIFY</color> to verify codes.</b></color>", true);
                    // The state has to be set before CurrentRound is read, because that property
                    // returns null outside InProgress. roundIndex is still 0 here, so this starts
                    // the first round.
                    puzzle.state = B2TerminalPuzzle.PuzzleState.InProgress;

                    var round = puzzle.CurrentRound;
                    round.OnRoundStart();

                    terminal.AddOutput("", true);
                    terminal.AddOutput(round.GetTerminalMessage(), true);
                    terminal.AddOutput("", true);

                    puzzle.difficulty = 0;

                    CoroutineHandler.Add(puzzle.SpawnWaves());
                }
                else if (puzzle.state == PuzzleState.InProgress)
                {
                    terminal.AddOutput("<color=red><b>Error: verification in progress</b></color>", true);
                }
                else if (puzzle.state == PuzzleState.Rooted || puzzle.state == PuzzleState.DisabledLockdown)
                {
                    terminal.AddOutput("<color=red><b>Error: Terminal already rooted</b></color>", true);
                }
            }
        }

        private class AdminVerifyCommand : Fendavex.CustomTerminalPuzzles.TerminalCommand
        {
            private B2TerminalPuzzle puzzle;

            public AdminVerifyCommand(B2TerminalPuzzle puzzle) : base(51, "ADMIN_VERIFY", "Gain root access via admin verification")
            {
                this.puzzle = puzzle;
            }

            /// <summary>
            /// Everything after the first space of the input line is taken as the code and
            /// lowercased. The round compares it against its own code and reports the result
            /// through its events, not through a return value used here.
            /// </summary>
            public override void OnReceiveCommand(string inputLine, string param1, string param2)
            {
                if (puzzle.state == PuzzleState.NotCompleted)
                {
                    terminal.AddOutput("<color=red><b>Error: Terminal does not have root access</b></color>", true);
                }
                else if (puzzle.state == PuzzleState.InProgress)
                {
                    // The limit of 2 keeps any later spaces inside split[1] instead of splitting
                    // the code further.
                    var split = inputLine.Split(new char[] { ' ' }, 2);

                    if (split.Length > 1)
                    {
                        var code = split[1].ToLower();

                        var round = puzzle.CurrentRound;

                        if (round != null)
                            round.AttemptToValidateCode(code);
                    }
                    else
                    {
                        terminal.AddOutput("<color=red><b>Error: No code specified.</b></color>", true);
                        terminal.AddOutput("<indent=20%><b>Usage: ADMIN_VERIFY <color=orange>[VERIFICATION_CODE]</color></b></indent>", true);
                    }
                }
                else if (puzzle.state == PuzzleState.DisabledLockdown || puzzle.state == PuzzleState.Rooted)
                {
                    terminal.AddOutput("<color=red><b>Error: Terminal already rooted</b></color>", true);
                }
            }
        }

        private class DisableLockdownCommand : Fendavex.CustomTerminalPuzzles.TerminalCommand
        {
            private B2TerminalPuzzle puzzle;

            public DisableLockdownCommand(B2TerminalPuzzle puzzle) : base(52, "DISABLE_LOCKDOWN", "Requires root: Disables security lockdown procedures")
            {
                this.puzzle = puzzle;
            }

            /// <summary>
            /// Succeeds only from Rooted. The state is set to DisabledLockdown before
            /// OnPuzzleSolved fires, so a repeated command gets the "already disabled" error and
            /// the solve handlers run only once.
            /// </summary>
            public override void OnReceiveCommand(string inputLine, string param1, string param2)
            {
                if (puzzle.state == PuzzleState.NotCompleted || puzzle.state == PuzzleState.InProgress)
                {
                    terminal.AddOutput("<color=red><b>Error: Terminal does not have root access</b></color>", true);
                }
                else if (puzzle.state == PuzzleState.Rooted)
                {
                    terminal.AddOutput("", true);
                    terminal.AddOutput("<color=orange><b>NOTICE: LOCKDOWN HAS BEEN DISABLED</b></color>", true);
                    terminal.AddOutput("", true);

                    puzzle.state = B2TerminalPuzzle.PuzzleState.DisabledLockdown;

                    puzzle.OnPuzzleSolved?.Invoke();
                }
                else if (puzzle.state == PuzzleState.DisabledLockdown)
                {
                    terminal.AddOutput("<color=red><b>Error: lockdown was already disabled</b></color>", true);
                }
            }
        }

        private class OpenCommand : Fendavex.CustomTerminalPuzzles.TerminalCommand
        {
            private B2TerminalPuzzle puzzle;

            public OpenCommand(B2TerminalPuzzle puzzle) : base(53, "OPEN", "Opens a door")
            {
                this.puzzle = puzzle;
            }

            /// <summary>
            /// Finds the terminal item whose key matches param1, ignoring case; a missing parameter
            /// becomes "" so ToUpper cannot fail. It then opens weak doors tied to that item, and
            /// falls back to security doors only when no main-layer weak door matched.
            /// </summary>
            public override void OnReceiveCommand(string inputLine, string param1, string param2)
            {
                if (param1 == null) param1 = "";

                var terminals = LG_LevelInteractionManager.GetAllTerminalInterfaces();

                iTerminalItem item = null;

                foreach (var pair in terminals)
                {
                    var terminalItem = pair.Value;

                    if (terminalItem.TerminalItemKey.ToUpper() == param1.ToUpper())
                    {
                        item = terminalItem;
                        break;
                    }
                }

                if (item != null)
                {
                    var doors = UnityEngine.Object.FindObjectsOfType<LG_WeakDoor>();
                    bool found = false;
                    bool didThing = false;

                    for (int i = 0; i < doors.Length; i++)
                    {
                        var door = doors[i];

                        if (door.m_terminalItem.Pointer == item.Pointer)
                        {
                            if (door.Gate.OriginalParentArea.m_zone.Layer.m_type == LG_LayerType.MainLayer)
                            {
                                found = true;

                                // A weak door opens if the puzzle is Rooted or DisabledLockdown,
                                // or, before that, if the door's zone has the same local index as
                                // this terminal's spawn zone.
                                if (puzzle.state >= PuzzleState.Rooted || door.Gate.OriginalParentArea.m_zone.LocalIndex == terminal.SpawnNode.m_zone.LocalIndex)
                                {
                                    didThing = true;
                                    door.m_sync.AttemptDoorInteraction(eDoorInteractionType.Open, 0f, 0f, default(Vector3), null);
                                }
                            }
                        }
                    }

                    if (!found)
                    {
                        var secdoors = UnityEngine.Object.FindObjectsOfType<LG_SecurityDoor>();

                        for (int i = 0; i < secdoors.Length; i++)
                        {
                            var door = secdoors[i];

                            if (door.m_terminalItem.Pointer == item.Pointer)
                            {
                                // Security doors count only when they are in the main layer and
                                // their last status is Open or Open_ScanInProgress. They are
                                // opened only once root is held, with no same-zone exception.
                                if (door.Gate.OriginalParentArea.m_zone.Layer.m_type == LG_LayerType.MainLayer && (door.LastStatus == eDoorStatus.Open_ScanInProgress || door.LastStatus == eDoorStatus.Open))
                                {
                                    found = true;
                                    if (puzzle.state >= PuzzleState.Rooted)
                                    {
                                        didThing = true;
                                        door.m_sync.AttemptDoorInteraction(eDoorInteractionType.Open, 0f, 0f, default(Vector3), null);
                                    }
                                }
                            }
                        }
                    }

                    // There are three outcomes: no matching main-layer door, a match that was not
                    // allowed, or at least one door interaction attempted.
                    if (!found)
                    {
                        terminal.AddOutput("", true);
                        terminal.AddOutput($"<color=red>FAILED TO FIND DOOR WITH KEY '{param1.ToUpper()}'</color>", true);
                        terminal.AddOutput("", true);
                    }
                    else if (!didThing)
                    {
                        terminal.AddOutput("", true);
                        terminal.AddOutput($"<color=red>ERROR: {param1.ToUpper()} can't be opened.</color> (Terminals can only open doors in it's current zone)", true);
                        terminal.AddOutput("", true);
                    }
                    else
                    {
                        terminal.AddOutput("", true);
                        terminal.AddOutput($"<color=orange>OPENED {param1.ToUpper()}</color>", true);
                        terminal.AddOutput("", true);
                    }
                }
                else
                {
                    terminal.AddOutput("", true);
                    terminal.AddOutput($"<color=red>FAILED TO FIND DOOR WITH KEY '{param1.ToUpper()}'</color>", true);
                    terminal.AddOutput("", true);
                }
            }
        }

        private class CloseCommand : Fendavex.CustomTerminalPuzzles.TerminalCommand
        {
            private B2TerminalPuzzle puzzle;

            public CloseCommand(B2TerminalPuzzle puzzle) : base(54, "CLOSE", "Closes a given door")
            {
                this.puzzle = puzzle;
            }

            /// <summary>
            /// Mirrors OpenCommand for weak doors, with the same key lookup and the same
            /// root-or-same-zone rule, but it never searches security doors, so a security door key
            /// always reports "not found".
            /// </summary>
            public override void OnReceiveCommand(string inputLine, string param1, string param2)
            {
                if (param1 == null) param1 = "";

                var terminals = LG_LevelInteractionManager.GetAllTerminalInterfaces();

                iTerminalItem item = null;

                foreach (var pair in terminals)
                {
                    var terminalItem = pair.Value;

                    if (terminalItem.TerminalItemKey.ToUpper() == param1.ToUpper())
                    {
                        item = terminalItem;
                        break;
                    }
                }

                if (item != null)
                {
                    var doors = UnityEngine.Object.FindObjectsOfType<LG_WeakDoor>();
                    bool found = false;
                    bool didThing = false;

                    for (int i = 0; i < doors.Length; i++)
                    {
                        var door = doors[i];

                        if (door.m_terminalItem.Pointer == item.Pointer)
                        {
                            if (door.Gate.OriginalParentArea.m_zone.Layer.m_type == LG_LayerType.MainLayer)
                            {
                                found = true;

                                if (puzzle.state >= PuzzleState.Rooted || door.Gate.OriginalParentArea.m_zone.LocalIndex == terminal.SpawnNode.m_zone.LocalIndex)
                                {
                                    didThing = true;
                                    door.m_sync.AttemptDoorInteraction(eDoorInteractionType.Close, 0f, 0f, default(Vector3), null);
                                }
                            }
                        }
                    }

                    if (!found)
                    {
                        terminal.AddOutput("", true);
                        terminal.AddOutput($"<color=red>FAILED TO FIND DOOR WITH KEY '{param1.ToUpper()}'</color>", true);
                        terminal.AddOutput("", true);
                    }
                    else if (!didThing)
                    {
                        terminal.AddOutput("", true);
                        terminal.AddOutput($"<color=red>ERROR: {param1.ToUpper()} can't be closed.</color> (Terminals can only close non-security doors in it's current zone)", true);
                        terminal.AddOutput("", true);
                    }
                    else
                    {
                        terminal.AddOutput("", true);
                        terminal.AddOutput($"<color=orange>CLOSED {param1.ToUpper()}</color>", true);
                        terminal.AddOutput("", true);
                    }
                }
                else
                {
                    terminal.AddOutput("", true);
                    terminal.AddOutput($"<color=red>FAILED TO FIND DOOR WITH KEY '{param1.ToUpper()}'</color>", true);
                    terminal.AddOutput("", true);
                }
            }
        }

        /// <summary>
        /// Unity component added to the terminal's game object by Setup, giving the puzzle a
        /// per-frame Update.
        /// </summary>
        public class PuzzleComponent : MonoBehaviour
        {
            public B2TerminalPuzzle puzzle;

            /// <summary>
            /// Passes the native object pointer straight to the MonoBehaviour base.
            /// </summary>
            public PuzzleComponent(IntPtr value) : base(value) { }

            /// <summary>
            /// While InProgress it advances the current round's timer and banner. Once Rooted,
            /// rounds are no longer updated, so the banner is hidden once, and the updateGui toggle
            /// hides it again once on reaching DisabledLockdown.
            /// </summary>
            private void Update()
            {
                if (puzzle.state == B2TerminalPuzzle.PuzzleState.InProgress)
                {
                    var round = puzzle.CurrentRound;

                    if (round != null)
                    {
                        round.Update();
                    }
                }
                else if (puzzle.state == B2TerminalPuzzle.PuzzleState.Rooted)
                {
                    if (!puzzle.updateGui)
                    {
                        GuiManager.InteractionLayer.MessageVisible = false;
                        GuiManager.InteractionLayer.MessageTimerVisible = false;
                        puzzle.updateGui = true;
                    }
                }
                else if (puzzle.state == B2TerminalPuzzle.PuzzleState.DisabledLockdown)
                {
                    if (puzzle.updateGui)
                    {
                        GuiManager.InteractionLayer.MessageVisible = false;
                        GuiManager.InteractionLayer.MessageTimerVisible = false;
                        puzzle.updateGui = false;
                    }
                }
            }
        }
    }
}
