/*
 * Runs one timed round of the B2 terminal puzzle. Setup gives every allowed attempt a code and a
 * terminal, found by drawing a zone, then an area in it, then a terminal there, each from the
 * session seed random. OnRoundEnter starts the subclass's waves and shows the GUI message and
 * timer. Update, called repeatedly, refreshes that GUI and moves the round into overtime when its
 * time runs out, then exits and asks the puzzle to reset if overtime also runs out.
 * AttemptValidation checks a typed code against the current attempt's code, and the current
 * attempt is the 1-based Puzzle.AttemptNumber.
 */
using Fendavex.RundownExperiment.Utilities;
using GameData;
using LevelGeneration;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fendavex.RundownExperiment.Objectives.B2
{
    using GameInfo = Fendavex.RundownExperiment.Utilities.GameInfo;

    public abstract class B2TerminalPuzzleRound
    {
        public B2TerminalPuzzle Puzzle { get; set; }
        public List<B2TerminalPuzzleWave> Waves { get; set; }

        /// <summary>
        /// Codes per attempt, indexed from 0 and sized to MaxAttempts by Setup; SetupForAttempt
        /// fills them in attempt order.
        /// </summary>
        protected string[] codes;
        /// <summary>
        /// Terminal per attempt, indexed like codes; an entry stays null when the zone, area or
        /// terminal search for that attempt fails.
        /// </summary>
        protected LG_ComputerTerminal[] codeTerminals;

        /// <summary>
        /// Update sets this true when the round time first runs out, and OnRoundExit sets it false;
        /// the subclass setter decides what entering overtime does.
        /// </summary>
        public abstract bool IsInOvertime { get; set; }
        public abstract bool ShouldUpdateGUI { get; }

        /// <summary>
        /// Returns a copy, so callers cannot replace the round's codes; usable only after Setup has
        /// created the array.
        /// </summary>
        public string[] Codes
        {
            get
            {
                string[] copy = new string[codes.Length];
                Array.Copy(codes, copy, codes.Length);
                return copy;
            }
        }

        /// <summary>
        /// Also a copy, same indexing as Codes; entries can be null for attempts whose terminal
        /// search failed.
        /// </summary>
        public LG_ComputerTerminal[] CodeTerminals
        {
            get
            {
                LG_ComputerTerminal[] copy = new LG_ComputerTerminal[codeTerminals.Length];
                Array.Copy(codeTerminals, copy, codeTerminals.Length);
                return copy;
            }
        }

        /// <summary>
        /// AttemptNumber is 1-based, so attempt 2 reads codes[1]; it must lie between 1 and
        /// MaxAttempts.
        /// </summary>
        public string CurrentCode => codes[Puzzle.AttemptNumber - 1];
        public LG_ComputerTerminal CurrentCodeTerminal => codeTerminals[Puzzle.AttemptNumber - 1];

        public int RoundIndex { get; set; }

        public abstract string GenerateCode();
        public abstract float GetTime();
        public abstract float GetRoundTime();
        public abstract void StartWaves();
        public abstract void StopWaves();

        /// <summary>
        /// Uses the configured SessionSeedRandom
        /// </summary>
        protected virtual int RandomRange(int min, int maxExcl, string name)
        {
            // The name is folded into the key for SessionSeedRandom; for example, Round1 drawing
            // attempt 1's zone uses RundownExperiment.TerminalPuzzles.B2.Round1.Attempt1.Zone.
            return Builder.SessionSeedRandom.Range(min, maxExcl, $"RundownExperiment.TerminalPuzzles.B2.{GetType().Name}.{name}");
        }

        /// <summary>
        /// Generates a zone index from the allowed code zones of a puzzle
        /// </summary>
        protected virtual eLocalZoneIndex GenerateZoneIndex(int roundIndex, B2TerminalPuzzle puzzle, int attemptIndex)
        {
            // The picked zone is removed from this list, so a later draw from the same list for
            // this attempt cannot return it again.
            List<eLocalZoneIndex> zones = puzzle.CodeZones[attemptIndex];
            if (zones.Count > 0)
            {
                int index = RandomRange(0, zones.Count, "Attempt" + (attemptIndex + 1) + ".Zone");
                eLocalZoneIndex zone = zones[index];
                zones.RemoveAt(index);
                return zone;
            }
            else
            {
                Debug.LogError($"B2TerminalPuzzleRound.GenerateZoneIndex: No zone indexes available (roundIndex: {roundIndex}, attemptIndex: {attemptIndex})");
                // -1 marks failure; SetupCodeTerminalForAttempt checks for a negative index and
                // then leaves the attempt without a terminal.
                return (eLocalZoneIndex)(-1);
            }
        }

        /// <summary>
        /// Gets the terminals in a zone
        /// </summary>
        protected virtual List<LG_ComputerTerminal> GetAllTerminalsInZone(LG_Zone zone)
        {
            List<LG_ComputerTerminal> terminals = GameInfo.GetTerminalsInZone(zone);
            if (terminals.Count > 0)
            {
                return terminals;
            }
            else
            {
                Debug.LogError($"B2TerminalPuzzleRound.GetAllTerminalsInZone: No terminals found in zone (alias: {zone.Alias}, index: {zone.LocalIndex})");
                // Null rather than an empty list, which GetAllAreasWithTerminal treats as failure.
                return null;
            }
        }

        /// <summary>
        /// Gets all the areas that have a terminal in the specified zone
        /// </summary>
        protected virtual List<LG_Area> GetAllAreasWithTerminal(LG_Zone zone)
        {
            List<LG_ComputerTerminal> terminals = GetAllTerminalsInZone(zone);
            if (terminals != null)
            {
                List<LG_Area> areas = new List<LG_Area>();
                // Walks the zone's areas in order and adds an area once as soon as any terminal
                // spawns in it; with areas A, B, C and terminals in A and C the result is [A, C],
                // and the break keeps an area with two terminals from appearing twice.
                for (int i = 0; i < zone.m_areas.Count; i++)
                {
                    LG_Area area = zone.m_areas[i];
                    for (int j = 0; j < terminals.Count; j++)
                    {
                        LG_ComputerTerminal terminal = terminals[j];
                        if (terminal.SpawnNode.m_area == area)
                        {
                            areas.Add(area);
                            break;
                        }
                    }
                }

                // An empty result means no terminal's spawn node belongs to any of the zone's
                // areas, which also counts as failure.
                if (areas.Count > 0)
                {
                    return areas;
                }
                else
                {
                    Debug.LogError($"B2TerminalPuzzleRound.GetAllAreasWithTerminal: Failed to find any areas with terminals in the zone (alias: {zone.Alias}, index: {zone.LocalIndex})");
                    return null;
                }
            }
            else
            {
                Debug.LogError($"B2TerminalPuzzleRound.GetAllAreasWithTerminal: No terminals found because there are no terminals in the zone (alias: {zone.Alias}, index: {zone.LocalIndex})");
                return null;
            }
        }

        /// <summary>
        /// Generates an area from the areas with a terminal in the specified zone
        /// </summary>
        protected virtual LG_Area GenerateAreaWithTerminals(int roundIndex, B2TerminalPuzzle puzzle, int attemptIndex, List<LG_Area> validAreas)
        {
            // When called from SetupCodeTerminalForAttempt, validAreas is never empty, because
            // GetAllAreasWithTerminal returns null instead of an empty list.
            int index = RandomRange(0, validAreas.Count, "Attempt" + (attemptIndex + 1) + ".Area");
            LG_Area area = validAreas[index];
            return area;
        }

        /// <summary>
        /// Generates a terminal in the specified area for a specific attempt
        /// </summary>
        protected virtual LG_ComputerTerminal GenerateCodeTerminalInArea(int roundIndex, B2TerminalPuzzle puzzle, int attemptIndex, LG_Area area)
        {
            List<LG_ComputerTerminal> terminals = GameInfo.GetTerminalsInArea(area);
            if (terminals.Count > 0)
            {
                // Each attempt's terminal draw has its own key, for example Attempt1.Terminal,
                // separate from the zone and area draws.
                int index = RandomRange(0, terminals.Count, "Attempt" + (attemptIndex + 1) + ".Terminal");
                LG_ComputerTerminal terminal = terminals[index];
                return terminal;
            }
            else
            {
                Debug.LogError($"B2TerminalPuzzleRound.GenerateTerminalInArea: No terminals found in area (name: {area.m_navInfo.Suffix}, zone alias: {area.m_zone.Alias}, zone index: {area.m_zone.LocalIndex})");
                return null;
            }
        }

        /// <summary>
        /// Setup the terminal for the code
        /// </summary>
        protected virtual void SetupCodeTerminalForAttempt(int roundIndex, B2TerminalPuzzle puzzle, int attemptIndex)
        {
            // Zone, then area, then terminal; any failed step ends the chain, and the terminal is
            // stored only after SetupCodeTerminal has run on it.
            eLocalZoneIndex zoneIndex = GenerateZoneIndex(roundIndex, puzzle, attemptIndex);
            if ((int)zoneIndex >= 0)
            {
                // Reads the Puzzle property rather than the parameter, so Puzzle must already be
                // assigned, which Setup does before its attempt loop.
                LG_Zone zone = GameInfo.GetZoneFromLayer(GameInfo.GetLayerFromFloor(Builder.CurrentFloor, Puzzle.PuzzleLayer), zoneIndex);
                List<LG_Area> areas = GetAllAreasWithTerminal(zone);
                if (areas != null)
                {
                    LG_Area area = GenerateAreaWithTerminals(roundIndex, puzzle, attemptIndex, areas);
                    if (area != null)
                    {
                        LG_ComputerTerminal terminal = GenerateCodeTerminalInArea(roundIndex, puzzle, attemptIndex, area);
                        if (terminal != null)
                        {
                            SetupCodeTerminal(roundIndex, puzzle, attemptIndex, terminal);
                            codeTerminals[attemptIndex] = terminal;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Setup a terminal to be a code terminal
        /// </summary>
        protected virtual void SetupCodeTerminal(int roundIndex, B2TerminalPuzzle puzzle, int attemptIndex, LG_ComputerTerminal terminal)
        {

        }

        /// <summary>
        /// Setup the main code and code terminal for an attempt
        /// </summary>
        protected virtual void SetupForAttempt(int roundIndex, B2TerminalPuzzle puzzle, int attemptIndex)
        {
            // The code is generated before the terminal search, so an attempt keeps a code even
            // when no terminal is found.
            codes[attemptIndex] = GenerateCode();
            SetupCodeTerminalForAttempt(roundIndex, puzzle, attemptIndex);

            // A failed terminal search leaves no terminal to name.
            Debug.Log($"Code for attempt {attemptIndex + 1} ({codeTerminals[attemptIndex]?.ItemKey}): {codes[attemptIndex]}");
        }

        /// <summary>
        /// Calls <see cref="SetupForAttempt(int, B2TerminalPuzzle, int)"/> with all the attempt indexes allowed in the <see cref="B2TerminalPuzzle"/>.
        /// </summary>
        public virtual void Setup(int roundIndex, B2TerminalPuzzle puzzle)
        {
            // Assigned before the attempt loop because the setup steps read Puzzle and write into
            // codes and codeTerminals.
            RoundIndex = roundIndex;
            Puzzle = puzzle;
            // Starts empty; subclasses add their waves after calling base.Setup, and the wave
            // indexes they use depend on that order.
            Waves = new List<B2TerminalPuzzleWave>();

            int maxAttempts = puzzle.MaxAttempts;
            // With MaxAttempts 3, attempts 0, 1 and 2 each get a code and a terminal; with 0 the
            // loop does nothing.
            codes = new string[maxAttempts];
            codeTerminals = new LG_ComputerTerminal[maxAttempts];
            for (int i = 0; i < codes.Length; i++)
            {
                SetupForAttempt(roundIndex, puzzle, i);
            }
        }

        /// <summary>
        /// Called when entering this round (<see cref="B2TerminalPuzzleInteractionType.StartRound"/>)
        /// </summary>
        public virtual void OnRoundEnter()
        {
            // Waves start before the GUI is shown; the subclass picks which ones from the current
            // attempt number.
            StartWaves();

            GuiManager.InteractionLayer.MessageVisible = true;
            GuiManager.InteractionLayer.MessageTimerVisible = true;

            // Open the security door in the terminal's zone, if there is one
            LG_Area area = CurrentCodeTerminal.SpawnNode.m_area;
            // Uses the current attempt's code terminal, so Setup must have found one for this
            // attempt.
            GameInfo.UnlockSecurityDoor(Puzzle.PuzzleLayer, area.m_zone.LocalIndex, eLocalZoneIndex.Zone_4);
        }

        /// <summary>
        /// Called when exiting this round (<see cref="B2TerminalPuzzleInteractionType.NextRound"/> and <see cref="B2TerminalPuzzleInteractionType.Reset"/>)
        /// </summary>
        public virtual void OnRoundExit()
        {
            // Setting IsInOvertime false after stopping waves makes the next entry start from
            // normal round time.
            StopWaves();
            IsInOvertime = false;

            GuiManager.InteractionLayer.MessageVisible = false;
            GuiManager.InteractionLayer.MessageTimerVisible = false;
        }

        public virtual float GetTimeRemaining()
        {
            // Positive while time is left; a round time of 150 with 40 seconds elapsed gives 110.
            return GetRoundTime() - GetTime();
        }

        public virtual string GetGUIMessage()
        {
            float timeRemaining = GetTimeRemaining();
            // Splits seconds into zero-padded minutes and seconds: 125.7 gives 2 and 5, shown as
            // 02:05.
            int mins = Mathf.FloorToInt(timeRemaining / 60f);
            int secs = Mathf.FloorToInt(timeRemaining % 60f);
            string time = $"{mins.ToString().PadLeft(2, '0')}:{secs.ToString().PadLeft(2, '0')}";
            // The two messages differ only in the note after the time.
            if (!IsInOvertime)
            {
                return $"<color=red>VERIFICATION REQUIRED. LOCATE <color=orange>{CurrentCodeTerminal.ItemKey}</color> TO RETRIEVE VERIFICATION CODE <color=white>({time} REMAINING)</color>.</color>";
            }
            else
            {
                return $"<color=red>VERIFICATION REQUIRED. LOCATE <color=orange>{CurrentCodeTerminal.ItemKey}</color> TO RETRIEVE VERIFICATION CODE <color=white>({time} REMAINING BEFORE RESET)</color>.</color>";
            }
        }

        public virtual void Update()
        {
            UpdateGUI();

            // The first expiry switches to overtime; the base code does not restart the clock, so
            // unless the subclass setter resets its timer, the next Update finds time still below
            // 0, exits the round and asks for a reset.
            if (GetTimeRemaining() < 0)
            {
                if (!IsInOvertime)
                {
                    IsInOvertime = true;
                    Debug.Log("Time remaining was less than 0, entering overtime...");
                }
                else
                {
                    OnRoundExit();
                    Puzzle.AttemptInteract(B2TerminalPuzzleInteractionType.Reset);
                }
            }
        }

        public virtual void UpdateGUI()
        {
            if (ShouldUpdateGUI)
            {
                string message = GetGUIMessage();
                // Fraction of round time used: 30 of 150 seconds gives 0.2, which drives the
                // message timer bar.
                float timeMulti = GetTime() / GetRoundTime();

                // Warning style in normal time, Error style in overtime.
                GuiManager.InteractionLayer.SetMessage(message, !IsInOvertime ? ePUIMessageStyle.Warning : ePUIMessageStyle.Error);
                GuiManager.InteractionLayer.SetMessageTimer(timeMulti);
                GuiManager.InteractionLayer.MessageTimerVisible = true;
            }
        }

        public virtual string GetRoundTerminalMessage()
        {
            return $"<color=red>LOCATE <color=orange>{CurrentCodeTerminal.ItemKey}</color> TO RETRIEVE VERIFICATION CODE</color>";
        }

        public virtual bool AttemptValidation(string code)
        {
            // Null is rejected before ToLower is called; the comparison ignores case, so abc
            // matches ABC.
            if (code == null || CurrentCode.ToLower() != code.ToLower())
            {
                // On a mismatch the terminal shows a blank line, then the error line with a
                // spinning wait of 5, and the round stays as it is.
                Puzzle.Terminal.AddOutput("", true);
                Puzzle.Terminal.AddOutput(TerminalLineType.SpinningWaitNoDone, "<color=red><b>Error: Invalid Verification Code</b></color>", 5f);
                return false;
            }
            // On a match the puzzle is asked to move on; this method does not call OnRoundExit
            // itself.
            Puzzle.AttemptInteract(B2TerminalPuzzleInteractionType.NextRound);
            return true;
        }
    }
}
