/*
 * Enemy wave that triggers a Mastermind survival wave at the puzzle terminal's spawn node with
 * population 1 and settings 48, keeping the event ID so it can later stop the wave and skip
 * spawning while it is running.
 */
using AK;
using Mastermind;
using Player;
using SNetwork;

namespace Fendavex.RundownExperiment.Objectives.B2.Waves
{
    public class NormalWave : B2TerminalPuzzleWave
    {
        private ushort waveEventID;
        private bool active;

        public override bool IsWaveActive => active;
        
        public NormalWave(B2TerminalPuzzle puzzle) : base(puzzle, 1, 48)
        {

        }

        public override void Stop()
        {
            // Stops the event only if it is still found; otherwise active remains true until
            // SpawnWave notices.
            if (active && Mastermind.Mastermind.Current.TryGetEvent(waveEventID, out MastermindEvent evt))
            {
                evt.StopEvent();
                waveEventID = 0;
                active = false;
            }
        }

        public override void SpawnWave()
        {
            if (active && !Mastermind.Mastermind.Current.TryGetEvent(waveEventID, out _)) active = false;

            // Runs only on the master; active turns true only when the trigger reports success and
            // has filled waveEventID.
            if (!active && SNet.Master && Mastermind.Mastermind.Current.TriggerSurvivalWave(Puzzle.Terminal.SpawnNode, Settings, Population, ref waveEventID))
            {
                UnityEngine.Debug.Log("B2TerminalPuzzle: Spawning wave NormalWave");
                active = true;
            }
        }
    }
}
