/*
 * Enemy wave that triggers a Mastermind survival wave at the puzzle terminal's spawn node with
 * population 25 and settings 49, keeping the event ID so it can stop the event and block duplicate
 * spawns while it is active.
 */
using AK;
using Mastermind;
using Player;
using SNetwork;

namespace Fendavex.RundownExperiment.Objectives.B2.Waves
{
    public class ShadowGiantsWave : B2TerminalPuzzleWave
    {
        private ushort waveEventID;
        private bool active;

        public override bool IsWaveActive => active;
        
        public ShadowGiantsWave(B2TerminalPuzzle puzzle) : base(puzzle, 25, 49)
        {

        }

        public override void Stop()
        {
            // An event that has already ended is not stopped here, and active remains true until
            // the next spawn check.
            if (active && Mastermind.Mastermind.Current.TryGetEvent(waveEventID, out MastermindEvent evt))
            {
                evt.StopEvent();
                waveEventID = 0;
                active = false;
            }
        }

        public override void SpawnWave()
        {
            // A missing event means the wave ended on its own, so the flag is cleared to allow a
            // new spawn.
            if (active && !Mastermind.Mastermind.Current.TryGetEvent(waveEventID, out _)) active = false;

            if (!active && SNet.Master && Mastermind.Mastermind.Current.TriggerSurvivalWave(Puzzle.Terminal.SpawnNode, Settings, Population, ref waveEventID))
            {
                UnityEngine.Debug.Log("B2TerminalPuzzle: Spawning wave ShadowGiantsWave");
                active = true;
            }
        }
    }
}
