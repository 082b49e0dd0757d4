/*
 * Base for an enemy wave tied to a B2 terminal puzzle: it keeps the puzzle and the population and
 * settings values that subclasses pass to the survival-wave trigger.
 */
using AK;
using Mastermind;

namespace Fendavex.RundownExperiment.Objectives.B2
{
    public abstract class B2TerminalPuzzleWave
    {
        public uint Population { get; set; }
        public uint Settings { get; set; }
        public B2TerminalPuzzle Puzzle { get; set; }

        public abstract bool IsWaveActive { get; }

        public B2TerminalPuzzleWave(B2TerminalPuzzle puzzle, uint population, uint settings)
        {
            Puzzle = puzzle;
            Population = population;
            Settings = settings;
        }

        public abstract void SpawnWave();
        public abstract void Stop();
    }
}
