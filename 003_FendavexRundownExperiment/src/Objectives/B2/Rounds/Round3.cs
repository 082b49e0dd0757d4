/*
 * Runs a timed verification round whose code is delivered as a local log file on the code terminal
 * and entered through ADMIN_VERIFY. Setup must run first because it fills Waves in a fixed order
 * (shadow, giants, chargers, hybrids), and StartWaves and the overtime setter index into that
 * order. Entering the round starts its timer and adds the email log, and exiting removes that log
 * by the same file name. The attempt number chooses which waves spawn and how long the round and
 * its overtime last, and entering overtime restarts the timer.
 */
using System;
using System.Linq;
using Fendavex.RundownExperiment.Objectives.B2.Waves;
using Fendavex.RundownExperiment.Utilities;
using UnityEngine;
using Random = System.Random;

namespace Fendavex.RundownExperiment.Objectives.B2.Rounds
{
    public class Round3 : B2TerminalPuzzleRound
    {
        /// <summary>
        /// Picks the code for the current attempt, so attempt 1 reads index 0.
        /// </summary>
        public string Code => codes[Puzzle.AttemptNumber - 1];
        private bool m_isInOvertime;
        private float m_roundStartTime;
        public override bool IsInOvertime
        {
            get => m_isInOvertime;
            set
            {
                // Acts only when the value changes. Switching to overtime spawns the giants wave
                // or the hybrids wave, or both from attempt 3 on, and restarts the timer so
                // GetTime counts from zero against the overtime limit; leaving overtime does not
                // reset the timer.
                if (m_isInOvertime != value)
                {
                    if (value)
                    {
                        switch (Puzzle.AttemptNumber)
                        {
                            case 1:
                                Waves[1].SpawnWave();
                                break;
                            case 2:
                                Waves[3].SpawnWave();
                                break;
                            default:
                                Waves[1].SpawnWave();
                                Waves[3].SpawnWave();
                                break;
                        }

                        m_roundStartTime = Time.time;
                    }

                    m_isInOvertime = value;
                }
            }
        }
        public override bool ShouldUpdateGUI => true;

        private const float BASE_TIME = 90f;
        private const float BASE_ATTEMPT_MULT = -15f;
        private const float OVERTIME_BASE = 90f;
        private const float OVERTIME_ATTEMPT_MULT = -25f;

        public Round3() : base()
        {
        }

        public override void Setup(int roundIndex, B2TerminalPuzzle puzzle)
        {
            base.Setup(roundIndex, puzzle);
            Waves.Add(new ShadowWave(puzzle));
            Waves.Add(new ShadowGiantsWave(puzzle));
            Waves.Add(new ShadowChargersWave(puzzle));
            Waves.Add(new ShadowHybridsWave(puzzle));
        }

        public override void OnRoundEnter()
        {
            base.OnRoundEnter();
            m_roundStartTime = Time.time;

            var terminal = CurrentCodeTerminal;
            var code = CurrentCode;
            // The code is shown in upper case, while ADMIN_VERIFY lowercases what the player types
            // before passing it on.
            var emailString = string.Concat(
                "<b>ADMIN VERIFICATION</b> <noparse><**************@*******.com></noparse>\r\n",
                "To: **************@*******.com\r\n\r\n",
                "<color=#555><b>THIS IS AN AUTOMATED MESSAGE, DO NOT REPLY</b>\r\n\r\n",
                $"Your admin verification code is: <color=orange>{code.ToUpper()}</color></color>");

            var emailData = new GameData.TerminalLogFileData
            {
                AttachedAudioByteSize = 0,
                AttachedAudioFile = 0u,
                PlayerDialogToTriggerAfterAudio = 0u,
                FileContent = emailString,
                FileName = "VERIFICATION_EMAIL.LOG"
            };

            terminal.AddLocalLog(emailData);
        }

        public override void OnRoundExit()
        {
            base.OnRoundExit();
            var terminal = CurrentCodeTerminal;
            // Removal uses the same file name the log was added under on round entry.
            terminal.m_localLogs.Remove("VERIFICATION_EMAIL.LOG");
        }

        public override string GenerateCode() => B2TerminalPuzzleCodeGenerator.GenerateCode();

        /// <summary>
        /// Each attempt shortens the limit: normal time is 75, 60 and 45 seconds for attempts 1 to
        /// 3, and overtime is 65, 40 and 15.
        /// </summary>
        public override float GetRoundTime()
        {
            if (IsInOvertime)
                return OVERTIME_BASE + Puzzle.AttemptNumber * OVERTIME_ATTEMPT_MULT;
            else
                return BASE_TIME + Puzzle.AttemptNumber * BASE_ATTEMPT_MULT;
        }

        public override float GetTime()
        {
            return Time.time - m_roundStartTime;
        }

        public override void StartWaves()
        {
            switch (Puzzle.AttemptNumber)
            {
                case 1:
                    Waves[0].SpawnWave();
                    break;
                case 2:
                    Waves[2].SpawnWave();
                    break;
                default:
                    Waves[0].SpawnWave();
                    Waves[2].SpawnWave();
                    break;
            }
        }

        public override void StopWaves()
        {
            foreach (var wave in Waves)
                wave.Stop();
        }
    }
}
