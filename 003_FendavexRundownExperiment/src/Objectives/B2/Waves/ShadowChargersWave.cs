/*
 * Enemy wave that triggers a Mastermind survival wave at the puzzle terminal's spawn node with
 * population 26 and settings 49, keeping the event ID so it can stop that event and avoid starting
 * a second one while it runs.
 */
using AK;
using Mastermind;
using Player;
using SNetwork;

namespace Fendavex.RundownExperiment.Objectives.B2.Waves
{
    public class ShadowChargersWave : B2TerminalPuzzleWave
    {
        private ushort waveEventID;
        private bool active;

        public override bool IsWaveActive => active;
        
        public ShadowChargersWave(B2TerminalPuzzle puzzle) : base(puzzle, 26, 49)
        {

        }

        public override void Stop()
        {
            // When the event has already ended, the call does nothing and active stays set until
            // SpawnWave clears it.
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

            // Only the master triggers; success fills waveEventID through the ref argument and
            // marks the wave active.
            if (!active && SNet.Master && Mastermind.Mastermind.Current.TriggerSurvivalWave(Puzzle.Terminal.SpawnNode, Settings, Population, ref waveEventID))
            {
                UnityEngine.Debug.Log("B2TerminalPuzzle: Spawning wave ShadowChargerWave");
                active = true;
            }
        }
    }
}
