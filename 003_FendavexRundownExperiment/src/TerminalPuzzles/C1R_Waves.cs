/*
 * Runs the reactor's wave phase for one round. It spawns the round's waves one after another and
 * shows a countdown until the round's wave time ends, then moves the reactor to VerifyAndUpload.
 * Each wave's finished-spawning event starts the next wave while the reactor is still in this
 * state, and Exit stops whichever wave is current.
 */
using System;
using System.Collections.Generic;
using LevelGeneration;
using UnityEngine;

namespace Fendavex.RundownExperiment.TerminalPuzzles
{
    public class C1R_Waves : C1R_Base
    {
        List<C1ReactorWave> waves;
        int currentWave;

        public float waveTime;
        float startTime = 0f;

        bool alarmPlayed = false;

        public C1R_Waves(C1ExtendedReactorPuzzle reactor) : base(reactor)
        {
        }

        public override void Enter()
        {
            base.Enter();

            // Clock.Time at entry is the reference point for the countdown. The index, wave time
            // and alarm flag are reset so that re-entering the state starts fresh.
            startTime = Clock.Time;
            waves = reactor.GetRoundWaves();
            waveTime = reactor.GetRoundWaveTime();
            currentWave = 0;
            alarmPlayed = false;

            if (currentWave < waves.Count)
            {
                waves[currentWave].OnWaveFinishedSpawning += new Action(OnWaveFinish);
                waves[currentWave].Spawn(reactor.Node);
            }
        }

        public override void Update()
        {
            base.Update();

            // Elapsed time is clamped to the range 0 to waveTime. With waveTime 60, 30 seconds in
            // shows 0.5 progress.
            var update = Mathf.Clamp(Clock.Time - startTime, 0f, waveTime);

            SetGUIMessage($"REACTOR PERFORMING HIGH INTENSITY TEST ({reactor.CurrentRound} of {reactor.MaxRounds}) {GetTimeString(update)}", ePUIMessageStyle.Progress_BRIGHT);
            SetTimerProgress(Mathf.Clamp01(update / waveTime));

            if (!alarmPlayed)
            {
                // The warning plays once, on the first frame more than 10 seconds in.
                if (update > 10f)
                {
                    reactor.m_sound.Post(AK.EVENTS.REACTOR_ALARM_WARNING_3);
                    alarmPlayed = true;
                }
            }

            // update is clamped to waveTime, so the round ends once it reaches it.
            if (update >= waveTime)
            {
                reactor.ChangeState(C1RStateName.VerifyAndUpload);
            }
        }

        private void OnWaveFinish()
        {
            // Detaches from the finished wave before subscribing to the next one.
            waves[currentWave].OnWaveFinishedSpawning -= new Action(OnWaveFinish);

            // Once the reactor has left this state, a late finish event spawns nothing more.
            if (reactor.CurrentStateName == C1RStateName.Waves)
            {
                if (currentWave < waves.Count)
                {
                    currentWave++;

                    if (currentWave < waves.Count)
                    {
                        waves[currentWave].OnWaveFinishedSpawning += new Action(OnWaveFinish);
                        waves[currentWave].Spawn(reactor.Node);
                    }
                }
            }
        }

        public override void Exit()
        {
            base.Exit();

            // After the last wave finishes, currentWave equals waves.Count, so nothing is stopped.
            if (currentWave < waves.Count && currentWave >= 0)
            {
                waves[currentWave].Stop();
            }
        }
    }
}
