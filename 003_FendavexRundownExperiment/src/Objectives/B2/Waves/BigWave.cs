/*
 * Enemy wave that triggers a Mastermind survival wave at the puzzle terminal's spawn node with
 * population 4 and settings 49, keeping the event ID so it can stop the wave and avoid a second
 * copy while one runs.
 */
using AK;
using Mastermind;
using Player;
using SNetwork;

namespace Fendavex.RundownExperiment.Objectives.B2.Waves
{
    public class BigWave : B2TerminalPuzzleWave
    {
        private ushort waveEventID;
        private bool active;

        public override bool IsWaveActive => active;
        
        public BigWave(B2TerminalPuzzle puzzle) : base(puzzle, 4, 49)
        {

        }

        public override void Stop()
        {
            // Stop acts only while the event is still found; if it has already ended, active stays
            // true until the next SpawnWave clears it.
            if (active && Mastermind.Mastermind.Current.TryGetEvent(waveEventID, out MastermindEvent evt))
            {
                evt.StopEvent();
                waveEventID = 0;
                active = false;
            }
        }

        public override void SpawnWave()
        {
            // An event that can no longer be found counts as ended, so the wave may be spawned
            // again.
            if (active && !Mastermind.Mastermind.Current.TryGetEvent(waveEventID, out _)) active = false;

            if (!active && SNet.Master && Mastermind.Mastermind.Current.TriggerSurvivalWave(Puzzle.Terminal.SpawnNode, Settings, Population, ref waveEventID))
            {
                UnityEngine.Debug.Log("B2TerminalPuzzle: Spawning wave BigWave");
                active = true;
            }
        }
    }
}
