/*
 * Handles the ROOT terminal command, which starts the puzzle. From NotStarted it requests the
 * Startup interaction that lets ADMIN_VERIFY accept codes; in other statuses it only reports why
 * nothing happens.
 */
using Fendavex.CustomTerminalPuzzles;

namespace Fendavex.RundownExperiment.Objectives.B2.Commands
{
    public class RootCommand : TerminalCommand
    {
        private B2TerminalPuzzle puzzle;

        public RootCommand(B2TerminalPuzzle puzzle) : base(50, "ROOT", "Attempts to gain root access for this terminal. Admin verification may be required.")
        {
            this.puzzle = puzzle;
        }

        public override void OnReceiveCommand(string inputLine, string param1, string param2)
        {
            switch (puzzle.CurrentState.status)
            {
                case B2TerminalPuzzleStatus.NotStarted:
                    puzzle.AttemptInteract(B2TerminalPuzzleInteractionType.Startup);
                    break;
                // Catches every status not listed, including Startup and rounds in progress;
                // FailedPuzzle is listed separately so that it prints nothing.
                default:
                    terminal.AddOutput("<color=red><b>Error: verification in progress</b></color>", true);
                    break;
                case B2TerminalPuzzleStatus.FinishedAllRounds:
                case B2TerminalPuzzleStatus.FinishedPuzzle:
                    terminal.AddOutput("<color=red><b>Error: Terminal already rooted</b></color>", true);
                    break;
                case B2TerminalPuzzleStatus.FailedPuzzle:
                    break;
            }
        }
    }
}
