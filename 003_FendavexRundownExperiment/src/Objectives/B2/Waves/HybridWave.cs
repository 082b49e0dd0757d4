/*
 * Enemy wave that triggers a Mastermind survival wave at the puzzle terminal's spawn node with
 * population 8 and settings 51, keeping the event ID for stopping it and for refusing a duplicate
 * while it runs.
 */
using AK;
using Mastermind;
using Player;
using SNetwork;

namespace Fendavex.RundownExperiment.Objectives.B2.Waves
{
    public class HybridWave : B2TerminalPuzzleWave
    {
        private ushort waveEventID;
        private bool active;

        public override bool IsWaveActive => active;
        
        public HybridWave(B2TerminalPuzzle puzzle) : base(puzzle, 8, 51)
        {

        }

        public override void Stop()
        {
            // Clears the ID and flag only after a found event is stopped; an ended event leaves
            // active set.
            if (active && Mastermind.Mastermind.Current.TryGetEvent(waveEventID, out MastermindEvent evt))
            {
                evt.StopEvent();
                waveEventID = 0;
                active = false;
            }
        }

        public override void SpawnWave()
        {
            // Clears a stale active flag when the event has already ended, so the spawn check
            // below can run again.
            if (active && !Mastermind.Mastermind.Current.TryGetEvent(waveEventID, out _)) active = false;

            if (!active && SNet.Master && Mastermind.Mastermind.Current.TriggerSurvivalWave(Puzzle.Terminal.SpawnNode, Settings, Population, ref waveEventID))
            {
                UnityEngine.Debug.Log("B2TerminalPuzzle: Spawning wave HybridWave");
                active = true;
            }
        }
    }
}
