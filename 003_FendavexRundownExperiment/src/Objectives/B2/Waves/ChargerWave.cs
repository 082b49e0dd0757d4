/*
 * Enemy wave that triggers a Mastermind survival wave at the puzzle terminal's spawn node with
 * population 5 and settings 51, keeping the event ID so it can stop that event and avoid
 * overlapping spawns.
 */
using AK;
using Mastermind;
using Player;
using SNetwork;

namespace Fendavex.RundownExperiment.Objectives.B2.Waves
{
    public class ChargerWave : B2TerminalPuzzleWave
    {
        private ushort waveEventID;
        private bool active;

        public override bool IsWaveActive => active;
        
        public ChargerWave(B2TerminalPuzzle puzzle) : base(puzzle, 5, 51)
        {

        }

        public override void Stop()
        {
            // If the event is gone, nothing is stopped and active stays set until SpawnWave next
            // checks.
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

            // Only the master triggers the wave; on other clients active stays false, so Stop
            // there does nothing.
            if (!active && SNet.Master && Mastermind.Mastermind.Current.TriggerSurvivalWave(Puzzle.Terminal.SpawnNode, Settings, Population, ref waveEventID))
            {
                UnityEngine.Debug.Log("B2TerminalPuzzle: Spawning wave Charger");
                active = true;
            }
        }
    }
}
