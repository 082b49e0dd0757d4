/*
 * Second concrete round, built like Round1 but with shorter normal times and its own set of waves.
 * Entering the round spawns one wave chosen by attempt number, and entering overtime spawns
 * another and restarts the clock with the overtime limit. The code is written into a log file on
 * the current code terminal on entry, and that file is removed from the terminal that is current
 * at exit.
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
    public class Round2 : B2TerminalPuzzleRound
    {
        private bool m_isInOvertime = false;
        /// <summary>
        /// Reset on entry and again when overtime starts; GetTime measures from it.
        /// </summary>
        private float m_roundStartTime;

        /// <summary>
        /// Normal time is 120 - 20 × attempt: 100 s for attempt 1, 80 for attempt 2, 60 for attempt
        /// 3.
        /// </summary>
        private const float BASE_TIME = 120;
        private const float BASE_ATTEMPT_MULT = -20;

        /// <summary>
        /// Overtime is 90 - 25 × attempt (the multiplier derives as -20 - 5): 65 s for attempt 1,
        /// 40 for attempt 2, 15 for attempt 3.
        /// </summary>
        private const float OVERTIME_BASE = 90;
        private const float OVERTIME_ATTEMPT_MULT = BASE_ATTEMPT_MULT - 5;

        public string Code => codes[Puzzle.AttemptNumber - 1];
        
        public override bool IsInOvertime
        {
            get { return m_isInOvertime; }
            set
            {
                // A repeated true does nothing; false only clears the flag and leaves waves and
                // the timer alone.
                if (m_isInOvertime != value)
                {
                    if (value)
                    {
                        // Attempt 1 adds ChargerWave (index 1), attempt 2 adds ShadowChargersWave
                        // (index 3), and later attempts add both.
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

            // Order matters: StartWaves and the overtime setter pick waves by these positions.
            Waves.Add(new BigWave(puzzle));
            Waves.Add(new ChargerWave(puzzle));
            Waves.Add(new ShadowGiantsWave(puzzle));
            Waves.Add(new ShadowChargersWave(puzzle));
        }

        public override void OnRoundEnter()
        {
            base.OnRoundEnter();

            // Placed after base.OnRoundEnter, so timing starts once the waves and GUI are up.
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
            // The log holds the upper-cased code; validation ignores case, so it matches as shown.
            terminal.AddLocalLog(logData);
        }

        public override void OnRoundExit()
        {
            base.OnRoundExit();

            LG_ComputerTerminal terminal = CurrentCodeTerminal;
            // The file name must match the one added on entry for the removal to find it.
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
            // Attempt 1 starts BigWave (index 0), attempt 2 ShadowGiantsWave (index 2), and later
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

            // Every wave is told to stop; inactive ones do nothing.
            foreach (var wave in Waves)
            {
                wave.Stop();
            }
        }
    }
}
