/*
 * Handles the DISABLE_LOCKDOWN terminal command, the step after the verification rounds. It
 * completes the puzzle once every round is finished and reports when the puzzle is already
 * complete. In every other status it prints a root-access error, and the master also switches the
 * layer's sub-objective to a help hint once per command instance.
 */
using Fendavex.CustomTerminalPuzzles;
using SNetwork;

namespace Fendavex.RundownExperiment.Objectives.B2.Commands
{
    public class DisableLockdownCommand : TerminalCommand
    {
        private B2TerminalPuzzle puzzle;
        /// <summary>
        /// Set the first time the help sub-objective is requested, so later failed attempts on this
        /// command don't request it again.
        /// </summary>
        private bool m_gaveHelp;

        public DisableLockdownCommand(B2TerminalPuzzle puzzle) : base(52, "DISABLE_LOCKDOWN", "Requires root: Disables security lockdown procedures")
        {
            this.puzzle = puzzle;
        }

        public override void OnReceiveCommand(string inputLine, string param1, string param2)
        {
            switch (puzzle.CurrentState.status)
            {
                default:
                    terminal.AddOutput("<color=red><b>Error: Terminal does not have root access</b></color>", true);
                    // Only the master sends the sub-objective change, so it is requested once
                    // rather than by every client, and once per puzzle.
                    if (!m_gaveHelp && !puzzle.ObjectiveItemSolved && SNet.IsMaster)
                    {
                        m_gaveHelp = true;
                        WardenObjectiveManager.Current.AttemptInteract(new pWardenObjectiveInteraction
                        {
                            inLayer = puzzle.PuzzleLayer,
                            type = eWardenObjectiveInteractionType.ChangeSubObjective,
                            newSubObj = eWardenSubObjectiveStatus.SolveItemHelp
                        });
                    }
                    break;
                case B2TerminalPuzzleStatus.FinishedAllRounds:
                    // Reached only after all rounds finish; once the puzzle reports
                    // FinishedPuzzle, repeated calls land in the branch below instead.
                    terminal.AddOutput("", true);
                    terminal.AddOutput("<color=orange><b>NOTICE: LOCKDOWN HAS BEEN DISABLED</b></color>", true);
                    terminal.AddOutput("", true);
                    puzzle.AttemptInteract(B2TerminalPuzzleInteractionType.CompletePuzzle);
                    break;
                case B2TerminalPuzzleStatus.FinishedPuzzle:
                    terminal.AddOutput("<color=red><b>Error: lockdown was already disabled</b></color>", true);
                    break;
            }
        }
    }
}
