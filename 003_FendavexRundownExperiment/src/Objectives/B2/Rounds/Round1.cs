/*
 * First concrete round: it sets up four waves, gives each attempt a time limit that shrinks as
 * attempts go on, and puts the current code into a log file on the chosen terminal while the round
 * runs. Entering the round spawns a wave chosen by attempt number, and entering overtime spawns
 * another and restarts the clock with a shorter limit. The log is added on entry and removed on
 * exit, both on CurrentCodeTerminal, so the same file is removed only if AttemptNumber is
 * unchanged between the two calls.
 */
using AK;
using Fendavex.RundownExperiment.Objectives.B2.Waves;
using GameData;
using LevelGeneration;
using Mastermind;
using Player;
using SNetwork;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fendavex.RundownExperiment.Objectives.B2.Rounds
{
    public class Round1 : B2TerminalPuzzleRound
    {
        private bool m_isInOvertime = false;
        /// <summary>
        /// Set on entry and again when overtime begins, so GetTime always counts from the latest of
        /// the two.
        /// </summary>
        private float m_roundStartTime;

        /// <summary>
        /// Normal time is 180 - 30 × attempt: 150 s for attempt 1, 120 for attempt 2, 90 for
        /// attempt 3.
        /// </summary>
        private const float BASE_TIME = 180;
        private const float BASE_ATTEMPT_MULT = -30;

        /// <summary>
        /// Overtime is 90 - 25 × attempt: 65 s for attempt 1, 40 for attempt 2, 15 for attempt 3.
        /// </summary>
        private const float OVERTIME_BASE = BASE_TIME / 2;
        private const float OVERTIME_ATTEMPT_MULT = -25;

        public string Code => codes[Puzzle.AttemptNumber - 1];
        
        public override bool IsInOvertime
        {
            get { return m_isInOvertime; }
            set
            {
                // Acts only on a change, so setting true twice spawns once; setting false just
                // clears the flag, with no waves and no timer reset.
                if (m_isInOvertime != value)
                {
                    if (value)
                    {
                        // Attempt 1 adds BigWave (index 1), attempt 2 adds ShadowGiantsWave (index
                        // 3), and later attempts add both.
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
        
        public override void Setup(int roundIndex, B2TerminalPuzzle puzzle)
        {
            base.Setup(roundIndex, puzzle);

            // The order of these adds fixes the indexes used by StartWaves and the overtime
            // setter.
            Waves.Add(new NormalWave(puzzle));
            Waves.Add(new BigWave(puzzle));
            Waves.Add(new ShadowWave(puzzle));
            Waves.Add(new ShadowGiantsWave(puzzle));
        }

        public override void OnRoundEnter()
        {
            base.OnRoundEnter();

            // Set after base.OnRoundEnter, which has already started waves, so the clock starts
            // once the round is live.
            m_roundStartTime = Time.time;

            LG_ComputerTerminal terminal = CurrentCodeTerminal;
            string code = CurrentCode;
            string message = $"<b>ADMIN VERIFICATION</b> <noparse><**************@*******.com></noparse>\r\n" +
                $"To: **************@*******.com\r\n" +
                $"\r\n" +
                $"<color=#555><b>THIS IS AN AUTOMATED MESSAGE, DO NOT REPLY</b>\r\n" +
                $"\r\n" +
                $"Your admin verification code is: <color=orange>{code.ToUpper()}</color></color>";

            TerminalLogFileData logData = new TerminalLogFileData()
            {
                AttachedAudioByteSize = 0,
                AttachedAudioFile = 0,
                PlayerDialogToTriggerAfterAudio = 0,
                FileContent = message,
                FileName = "VERIFICATION_EMAIL.LOG"
            };
            // The code is shown in upper case here, and AttemptValidation ignores case, so typing
            // it as shown matches.
            terminal.AddLocalLog(logData);
        }

        public override void OnRoundExit()
        {
            base.OnRoundExit();

            LG_ComputerTerminal terminal = CurrentCodeTerminal;
            // Removes by file name, matching the name used when the log was added.
            terminal.m_localLogs.Remove("VERIFICATION_EMAIL.LOG");
        }

        public override string GenerateCode()
        {
            return B2TerminalPuzzleCodeGenerator.GenerateCode();
        }

        public override float GetRoundTime()
        {
            if (IsInOvertime) return OVERTIME_BASE + Puzzle.AttemptNumber * OVERTIME_ATTEMPT_MULT;
            return BASE_TIME + Puzzle.AttemptNumber * BASE_ATTEMPT_MULT;
        }

        public override float GetTime()
        {
            return Time.time - m_roundStartTime;
        }

        public override void StartWaves()
        {
            // Attempt 1 starts NormalWave (index 0), attempt 2 ShadowWave (index 2), and later
            // attempts start both.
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
            // Stops every wave; waves that are not active ignore the call.
            foreach (var wave in Waves)
            {
                wave.Stop();
            }
        }
    }
}
