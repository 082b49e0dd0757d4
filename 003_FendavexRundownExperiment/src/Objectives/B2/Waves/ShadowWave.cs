/*
 * Enemy wave that triggers a Mastermind survival wave at the puzzle terminal's spawn node with
 * population 7 and settings 50, keeping the event ID so it can stop the wave and skip spawning
 * while one runs.
 */
using AK;
using Mastermind;
using Player;
using SNetwork;

namespace Fendavex.RundownExperiment.Objectives.B2.Waves
{
    public class ShadowWave : B2TerminalPuzzleWave
    {
        private ushort waveEventID;
        private bool active;

        public override bool IsWaveActive => active;

        public ShadowWave(B2TerminalPuzzle puzzle) : base(puzzle, 7, 50)
        {

        }

        public override void Stop()
        {
            // Stops only a still-found event; if it has ended, active stays set until the next
            // SpawnWave.
            if (active && Mastermind.Mastermind.Current.TryGetEvent(waveEventID, out MastermindEvent evt))
            {
                evt.StopEvent();
                waveEventID = 0;
                active = false;
            }
        }

        public override void SpawnWave()
        {
            // Clears the flag when the event has vanished, so this wave can be spawned again.
            if (active && !Mastermind.Mastermind.Current.TryGetEvent(waveEventID, out _)) active = false;

            if (!active && SNet.Master && Mastermind.Mastermind.Current.TriggerSurvivalWave(Puzzle.Terminal.SpawnNode, Settings, Population, ref waveEventID))
            {
                UnityEngine.Debug.Log("B2TerminalPuzzle: Spawning wave ShadowWave");
                active = true;
            }
        }
    }
}
