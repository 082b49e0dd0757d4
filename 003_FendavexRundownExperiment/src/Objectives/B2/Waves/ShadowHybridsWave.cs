/*
 * Enemy wave that triggers a Mastermind survival wave at the puzzle terminal's spawn node with
 * population 27 and settings 49, keeping the event ID so a running wave can be stopped and is
 * never spawned twice at once.
 */
using AK;
using Mastermind;
using Player;
using SNetwork;

namespace Fendavex.RundownExperiment.Objectives.B2.Waves
{
    public class ShadowHybridsWave : B2TerminalPuzzleWave
    {
        private ushort waveEventID;
        private bool active;

        public override bool IsWaveActive => active;
        
        public ShadowHybridsWave(B2TerminalPuzzle puzzle) : base(puzzle, 27, 49)
        {

        }

        public override void Stop()
        {
            // Acts only while the event is still found; an ended event leaves active true until
            // SpawnWave rechecks it.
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

            // The trigger runs only on the master and only when no tracked event is still active;
            // success stores the new event ID.
            if (!active && SNet.Master && Mastermind.Mastermind.Current.TriggerSurvivalWave(Puzzle.Terminal.SpawnNode, Settings, Population, ref waveEventID))
            {
                UnityEngine.Debug.Log("B2TerminalPuzzle: Spawning wave ShadowHybridsWave");
                active = true;
            }
        }
    }
}
