/*
 * Implements the four timed phases of a round (prepare, warm up, enemy waves, verification) as
 * state objects that follow one pattern. Enter records a start time backdated by the offset it
 * receives, tells the round's Upload, Code and Management helpers which phase began, and activates
 * that phase's settings. Update compares elapsed time with the phase length and, once it is
 * reached, asks the round to move on, passing the overrun as the next offset. After Setup, the
 * base class draws the interaction-layer message and progress timer each frame. When verification
 * runs out, it requests Failed instead of a next phase.
 */
using CustomLevelProgression;
using Fendavex.RundownExperiment.Objectives.C1.Config;
using Fendavex.RundownExperiment.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fendavex.RundownExperiment.Objectives.C1
{
    public abstract class C1RR_Base
    {
        public C1ReactorRound Round { get; set; }
        public C1ReactorPuzzle Reactor => Round?.Reactor;
        public bool ShowGUI { get; set; }
        public bool ShowTimer { get; set; }
        /// <summary>
        /// Until Setup runs, the base Update leaves the GUI untouched.
        /// </summary>
        private bool m_isSetup = false;

        public virtual void Setup(C1ReactorRound round)
        {
            Round = round;
            m_isSetup = true;
        }

        public virtual void Enter(float offset = 0.0f)
        {

        }

        public virtual void Exit()
        {

        }

        protected abstract ePUIMessageStyle GetGUIStyle();

        protected abstract string BuildGUIMessage();

        protected abstract float GetGUIProgress();

        /// <summary>
        /// Visibility is set on every call, so a state that clears ShowGUI or ShowTimer hides them
        /// on its next Update.
        /// </summary>
        public virtual void Update()
        {
            if (m_isSetup)
            {
                if (ShowGUI)
                {
                    GuiManager.InteractionLayer.MessageVisible = true;
                    GuiManager.InteractionLayer.SetMessage(BuildGUIMessage(), GetGUIStyle(), -1);
                }
                else
                    GuiManager.InteractionLayer.MessageVisible = false;
                if (ShowTimer)
                {
                    GuiManager.InteractionLayer.TimerVisible = true;
                    GuiManager.InteractionLayer.SetMessageTimer(GetGUIProgress());
                }
                else
                    GuiManager.InteractionLayer.TimerVisible = false;
            }
        }

        public abstract float GetTotalTime();
        public abstract float GetTimeRemaining();
    }

    public class C1RR_Preparing : C1RR_Base
    {
        private float m_totalTime;
        private float m_startTime;

        public C1RR_Preparing() : base()
        {
        }

        public override void Setup(C1ReactorRound round)
        {
            base.Setup(round);
            m_totalTime = round.Settings.PrepSettings.Time;
            ShowGUI = true;
            ShowTimer = true;
        }

        protected override string BuildGUIMessage()
        {
            return $"PREPARING REACTOR... (STAGE {Round.RoundIndex + 1} of {Reactor.TotalRounds})";
        }

        protected override ePUIMessageStyle GetGUIStyle()
        {
            return (ePUIMessageStyle)2;
        }

        protected override float GetGUIProgress()
        {
            // Fraction of the phase elapsed: 0 at entry, 1 at the deadline; for example, 15 s into
            // a 60 s phase gives 0.25. The other phases compute it the same way.
            return (Time.time - m_startTime) / m_totalTime;
        }

        public override void Update()
        {
            // base.Update runs in both branches, so the message is still drawn on frames where the
            // switch to Warmup is requested; the request repeats on each Update until the state
            // changes.
            float offset = (Time.time - m_startTime) - m_totalTime;
            if (offset >= 0)
            {
                base.Update();
                Round.ChangeStateSync(C1ReactorRoundStateName.Warmup, offset);
            }
            else
                base.Update();
        }

        public override void Enter(float offset = 0.0f)
        {
            base.Enter(offset);
            Round.Upload.OnPreparing();
            Round.Code.OnPreparing();
            Round.Management.OnPreparing();

            // Entering with offset 0.3 makes the phase act as if it began 0.3 s ago, so its
            // deadline comes that much sooner.
            m_startTime = Time.time - offset;
            Round.Settings.PrepSettings.Activate(Round.Reactor);
        }

        public override float GetTotalTime()
        {
            return m_totalTime;
        }

        public override float GetTimeRemaining()
        {
            return m_totalTime - (Time.time - m_startTime);
        }
    }

    public class C1RR_Verification : C1RR_Base
    {
        private float m_totalTime;
        private float m_startTime;

        public C1RR_Verification() : base()
        {
        }

        public override void Setup(C1ReactorRound round)
        {
            m_totalTime = round.Settings.VerificationSettings.Time;
            ShowGUI = true;
            ShowTimer = true;
            base.Setup(round);
        }

        /// <summary>
        /// The code is shown only when it is not in a terminal, and the address whenever it is
        /// displayed or the code is on screen; otherwise players are told to use the specified
        /// address, which Code.OnRoundEnter put in the log. Remaining time is split as, for
        /// example, 125.7 s into 02:05.
        /// </summary>
        protected override string BuildGUIMessage()
        {
            float rem = GetTimeRemaining();
            int seconds = (int)Math.Floor(rem % 60);
            int minutes = (int)Math.Floor(rem / 60);
            string text = "";
            bool isCodeInTerminal = Round.Code.IsCodeInTerminal;
            bool isIPDisplayed = Round.Upload.DisplayIP;

            if (isCodeInTerminal)
                text += $"LOCATE <color=orange>{Round.Code.Terminal.Terminal.ItemKey}</color> AND UPLOAD THE RESULT CODE TO ";
            else
                text += $"UPLOAD THE RESULT CODE <color=orange>{Round.Code.Code.ToUpper()}</color> TO ";

            if (isIPDisplayed || !isCodeInTerminal)
                text += $"<color=orange>{Round.Upload.IPAddress}</color> USING ";
            else
                text += "THE SPECIFIED IP ADDRESS USING ";

            text += $"<color=orange>{Round.Upload.Terminal.Terminal.ItemKey}</color> (STAGE {Round.RoundIndex + 1} OF {Reactor.TotalRounds}) <color=white>[{minutes.ToString().PadLeft(2, '0')}:{seconds.ToString().PadLeft(2, '0')} REMAINING BEFORE SHUTDOWN]</color>";
            return text;
        }

        protected override ePUIMessageStyle GetGUIStyle()
        {
            return (ePUIMessageStyle)4;
        }

        protected override float GetGUIProgress()
        {
            return (Time.time - m_startTime) / m_totalTime;
        }

        public override void Update()
        {
            // On timeout the round is asked to enter Failed with no offset, and the GUI is not
            // redrawn that frame; the alarm flag is cleared for whatever comes next.
            float offset = (Time.time - m_startTime) - m_totalTime;
            if (offset >= 0)
            {
                Round.ChangeStateSync(C1ReactorRoundStateName.Failed);
                Reactor.ConnectedReactor.m_alarmCountdownPlayed = false;
            }
            else
                base.Update();
        }

        public override void Enter(float offset = 0.0f)
        {
            base.Enter(offset);
            Round.Upload.OnVerification();
            Round.Code.OnVerification();
            Round.Management.OnVerification();

            m_startTime = Time.time - offset;
            Round.Reactor.ConnectedReactor.m_sound.Post(AK.EVENTS.REACTOR_POWER_LEVEL_3_TO_2_TRANSITION);
            Round.Settings.VerificationSettings.Activate(Round.Reactor);
        }

        public override float GetTotalTime()
        {
            return m_totalTime;
        }

        public override float GetTimeRemaining()
        {
            return m_totalTime - (Time.time - m_startTime);
        }
    }

    public class C1RR_Warmup : C1RR_Base
    {
        private float m_totalTime;
        private float m_startTime;

        public C1RR_Warmup() : base()
        {
        }

        public override void Setup(C1ReactorRound round)
        {
            base.Setup(round);
            m_totalTime = round.Settings.WarmUpSettings.Time;
            ShowGUI = true;
            ShowTimer = true;
        }

        protected override string BuildGUIMessage()
        {
            float rem = GetTimeRemaining();
            int seconds = (int)Math.Floor(rem % 60);
            int minutes = (int)Math.Floor(rem / 60);
            return $"WARMING UP... (STAGE {Round.RoundIndex + 1} of {Reactor.TotalRounds}) <color=white>[{minutes.ToString().PadLeft(2, '0')}:{seconds.ToString().PadLeft(2, '0')} REMAINING UNTIL READY]</color>";
        }

        protected override ePUIMessageStyle GetGUIStyle()
        {
            return (ePUIMessageStyle)3;
        }

        protected override float GetGUIProgress()
        {
            return (Time.time - m_startTime) / m_totalTime;
        }

        /// <summary>
        /// m_alarmCountdownPlayed lives on the connected reactor and is shared across phases, so
        /// each phase clears it when it hands over.
        /// </summary>
        public override void Update()
        {
            float offset = (Time.time - m_startTime) - m_totalTime;
            if (offset >= 0)
            {
                Round.ChangeStateSync(C1ReactorRoundStateName.Waves, offset);
                Reactor.ConnectedReactor.m_alarmCountdownPlayed = false;
            }
            else
            {
                base.Update();
                float progress = GetGUIProgress();
                // Ramps the reactor power audio parameter from 0 to 100 across the phase.
                Reactor.ConnectedReactor.m_sound.SetRTPCValue(AK.GAME_PARAMETERS.REACTOR_POWER, progress * 100);
                // The countdown alarm plays once, when fewer than 10 s remain.
                if (GetTimeRemaining() < 10 && !Reactor.ConnectedReactor.m_alarmCountdownPlayed)
                {
                    Reactor.ConnectedReactor.m_sound.Post(AK.EVENTS.REACTOR_ALARM_COUNTDOWN);
                    Reactor.ConnectedReactor.m_alarmCountdownPlayed = true;
                }
            }
        }

        public override void Enter(float offset = 0.0f)
        {
            base.Enter(offset);
            Round.Upload.OnWarmup();
            Round.Code.OnWarmup();
            Round.Management.OnWarmup();

            m_startTime = Time.time - offset;
            Round.Reactor.ConnectedReactor.m_sound.Post(AK.EVENTS.REACTOR_POWER_LEVEL_1_LOOP);
            // Resets the power parameter so the ramp in Update starts from 0.
            Round.Reactor.ConnectedReactor.m_sound.SetRTPCValue(AK.GAME_PARAMETERS.REACTOR_POWER, 0);
            Round.Settings.WarmUpSettings.Activate(Round.Reactor);
        }

        public override float GetTotalTime()
        {
            return m_totalTime;
        }

        public override float GetTimeRemaining()
        {
            return m_totalTime - (Time.time - m_startTime);
        }
    }

    /// <summary>
    /// Runs the configured waves one after another within the phase's fixed length; wave timing and
    /// phase timing are separate, so any waves still running or pending when the phase ends are
    /// handled by Exit.
    /// </summary>
    public class C1RR_Waves : C1RR_Base
    {
#pragma warning disable
        private float m_totalTime;
        private float m_startTime;
        private List<C1ReactorWave> m_waves;
        private int m_waveIndex;
        private float m_waveOffset;
        #pragma warning restore

        #region [Overrides]

        public C1RR_Waves() : base()
        {
        }

        public override void Setup(C1ReactorRound round)
        {
            base.Setup(round);
            m_totalTime = round.Settings.WaveSettings.Time;
            m_waves = new List<C1ReactorWave>();
            // One C1ReactorWave per configured wave, kept in configuration order.
            foreach (var waveInfo in round.Settings.WaveSettings.Waves)
                m_waves.Add(new C1ReactorWave(waveInfo, Reactor));
            ShowGUI = true;
            ShowTimer = true;
        }

        protected override string BuildGUIMessage()
        {
            float rem = GetTimeRemaining();
            int seconds = (int)Math.Floor(rem % 60);
            int minutes = (int)Math.Floor(rem / 60);
            return $"PERFORMING STABILITY CHECK... (STAGE {Round.RoundIndex + 1} of {Reactor.TotalRounds}) <color=white>[{minutes.ToString().PadLeft(2, '0')}:{seconds.ToString().PadLeft(2, '0')} REMAINING]</color>";
        }

        protected override ePUIMessageStyle GetGUIStyle()
        {
            return (ePUIMessageStyle)4;
        }

        protected override float GetGUIProgress()
        {
            return (Time.time - m_startTime) / m_totalTime;
        }

        public override void Update()
        {
            float offset = (Time.time - m_startTime) - m_totalTime;
            if (offset >= 0)
            {
                Log.Message("Bruh");
                Round.ChangeStateSync(C1ReactorRoundStateName.Verification, offset);
                Reactor.ConnectedReactor.m_alarmCountdownPlayed = false;
            }
            else
            {
                base.Update();
                if (!Reactor.ConnectedReactor.m_alarmCountdownPlayed && GetTimeRemaining() <= 10)
                {
                    Reactor.ConnectedReactor.m_sound.Post(AK.EVENTS.REACTOR_ALARM_WARNING_3);
                    Reactor.ConnectedReactor.m_alarmCountdownPlayed = true;
                }
                C1ReactorWave currentWave = CurrentWave;
                // Index -1 means no wave has started: the first Update after Enter spawns wave 0
                // with the entry offset. Afterwards, a wave whose Active returns false is stopped
                // and the next one spawned with its overrun. Past the last wave, or with an empty
                // list, CurrentWave is null and nothing more spawns.
                if (m_waveIndex == -1)
                {
                    m_waveIndex++;
                    if (m_waveIndex < m_waves.Count)
                    {
                        CurrentWave.Spawn(m_waveOffset);
                    }
                }
                else if (currentWave != null)
                    if (!currentWave.Active(ref m_waveOffset))
                    {
                        currentWave.Stop();
                        m_waveIndex++;
                        if (m_waveIndex < m_waves.Count)
                        {
                            CurrentWave.Spawn(m_waveOffset);
                        }
                    }
            }
        }

        public override void Enter(float offset = 0.0f)
        {
            base.Enter(offset);
            Round.Upload.OnWaves();
            Round.Code.OnWaves();
            Round.Management.OnWaves();
            m_startTime = Time.time - offset;
            // Resetting to -1 makes the next Update spawn the first wave.
            m_waveIndex = -1;
            m_waveOffset = offset;
            Round.Reactor.ConnectedReactor.m_sound.Post(AK.EVENTS.REACTOR_POWER_LEVEL_1_TO_3_TRANSITION);
            Round.Settings.WaveSettings.Activate(Round.Reactor);
        }

        /// <summary>
        /// Forces every wave to stop its events, including waves whose settings would leave them
        /// running after a normal end.
        /// </summary>
        public override void Exit()
        {
            base.Exit();
            foreach (var wave in m_waves)
                wave.Stop(true);
        }

        public override float GetTotalTime()
        {
            return m_totalTime;
        }

        public override float GetTimeRemaining()
        {
            return m_totalTime - (Time.time - m_startTime);
        }

        #endregion

        /// <summary>
        /// Null while the index is -1 or past the last wave.
        /// </summary>
        private C1ReactorWave CurrentWave
        {
            get
            {
                if (m_waveIndex >= 0 && m_waveIndex < m_waves.Count)
                {
                    return m_waves[m_waveIndex];
                }
                return null;
            }
        }
    }
}
