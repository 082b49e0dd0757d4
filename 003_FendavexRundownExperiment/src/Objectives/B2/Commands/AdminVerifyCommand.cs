/*
 * Handles the ADMIN_VERIFY terminal command. Once ROOT has moved the puzzle past startup, it
 * forwards a typed code to the puzzle's current round; otherwise it prints an error that matches
 * the puzzle's status.
 */
using Fendavex.CustomTerminalPuzzles;

namespace Fendavex.RundownExperiment.Objectives.B2.Commands
{
    public class AdminVerifyCommand : TerminalCommand
    {
        private B2TerminalPuzzle puzzle;

        public AdminVerifyCommand(B2TerminalPuzzle puzzle) : base(51, "ADMIN_VERIFY", "Gain root access via admin verification")
        {
            this.puzzle = puzzle;
        }

        public override void OnReceiveCommand(string inputLine, string param1, string param2)
        {
            // The default branch catches only statuses not listed here, so in-progress states
            // reach code validation and FailedPuzzle prints nothing.
            switch (puzzle.CurrentState.status)
            {
                case B2TerminalPuzzleStatus.NotStarted:
                case B2TerminalPuzzleStatus.Startup:
                    terminal.AddOutput("<color=red><b>Error: Terminal does not have root access</b></color>", true);
                    break;
                default:
                    // Splitting into at most two parts keeps everything after the first space as
                    // the code, so "ADMIN_VERIFY Ab12" yields "ab12", and a trailing space alone
                    // gives an empty code.
                    var items = inputLine.Split(new char[] { ' ' }, 2);

                    if (items.Length > 1)
                    {
                        var code = items[1].ToLower();
                        puzzle.CurrentRound?.AttemptValidation(code);
                    }
                    else
                    {
                        terminal.AddOutput("<color=red><b>Error: No code specified.</b></color>", true);
                        terminal.AddOutput("<indent=20%><b>Usage: ADMIN_VERIFY <color=orange>[VERIFICATION_CODE]</color></b></indent>", true);
                    }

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
