/*
 * Defines the statuses and interaction kinds of a terminal puzzle, and a plain state struct
 * holding the terminal ID, status, attempt and round; the enums sit in the outer namespace, and
 * the struct in the nested B2 one.
 */
namespace Fendavex.RundownExperiment.Objectives
{
    /// <summary>
    /// The status of a b2 puzzle
    /// </summary>
    public enum B2TerminalPuzzleStatus
    {
        NotStarted,

        Startup,

        InRound,
        
        InRoundOvertime,
        
        FinishedAllRounds,
        
        FinishedPuzzle,
        
        FailedPuzzle
    }

    public enum B2TerminalPuzzleInteractionType
    {
        Startup,

        NextRound,

        Reset,

        CompletePuzzle,

        FailedPuzzle
    }
}

namespace Fendavex.RundownExperiment.Objectives.B2
{
    public struct pB2TerminalPuzzleState
    {
        public uint terminalID;
        public B2TerminalPuzzleStatus status;
        public int attempt;
        public int round;
    }
}
