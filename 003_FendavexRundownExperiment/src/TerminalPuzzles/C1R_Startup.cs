/*
 * Warm-up state of a reactor round. Over 15 seconds it shows the round and elapsed time, fills the
 * timer bar and raises the reactor power parameter. It posts the alarm countdown once after 10
 * seconds and then switches to Waves.
 */
using GameData;
using LevelGeneration;
using SNetwork;
using UnityEngine;

namespace Fendavex.RundownExperiment.TerminalPuzzles
{
    public class C1R_Startup : C1R_Base
    {
        protected float startTime;
        protected float warmUpTime;
        bool alarmPlayed;
        public C1R_Startup(C1ExtendedReactorPuzzle reactor) : base(reactor) { }

        public override void Enter()
        {
            base.Enter();
            startTime = Clock.Time;
            warmUpTime = 15f;
            alarmPlayed = false;
            SetComponentsVisible(true, true);
        }

        public override void Update()
        {
            base.Update();
            // Elapsed time is clamped to the warm-up length, e.g. 7.5 s gives progress 0.5 and
            // power 50.
            float time = Mathf.Clamp(Clock.Time - startTime, 0f, warmUpTime);
            float progress = Mathf.Clamp01(time / warmUpTime);
            SetGUIMessage($"REACTOR STARTUP TEST ({reactor.CurrentRound} of {reactor.MaxRounds}) WARMING UP.. {GetTimeString(time)}", ePUIMessageStyle.DEFAULT);
            SetTimerProgress(progress);
            reactor.m_sound.SetRTPCValue(AK.GAME_PARAMETERS.REACTOR_POWER, progress * 100f);
            // alarmPlayed is reset in Enter, so the alarm is posted once per warm-up.
            if (!alarmPlayed && time > 10f)
            {
                reactor.m_sound.Post(AK.EVENTS.REACTOR_ALARM_COUNTDOWN);
                alarmPlayed = true;
            }
            if (time >= warmUpTime)
                reactor.ChangeState(C1RStateName.Waves);
        }
    }
}
