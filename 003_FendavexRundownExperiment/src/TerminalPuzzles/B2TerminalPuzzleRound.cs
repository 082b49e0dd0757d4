/*
 * Holds one verification round: a target terminal, its code, a countdown and an attempt counter.
 * OnRoundStart resets the counters, drops a log file carrying the code onto the target terminal
 * and, on the master, unlocks that terminal zone's security door. Codes arrive through
 * AttemptToValidateCode, and each frame Update checks the timeout and redraws the banner. Results
 * go out only through the three Action fields, which the owning puzzle subscribes to.
 */
using Player;
using System;
using GameData;
using LevelGeneration;
using UnityEngine;

namespace Fendavex.RundownExperiment.TerminalPuzzles
{
    public class B2TerminalPuzzleRound
    {
        private LG_ComputerTerminal terminal;
        private string code;
        private bool showGUI;
        private float startTime;
        private float roundMaxTime;
        private int attempt;
        private int maxAttempts;
        private bool failed;
        private TerminalLogFileData logFile;

        public Action OnVerificationFailed;
        public Action OnVerificationSuccess;
        public Action OnReachedMaxAttempts;

        /// <summary>
        /// The defaults give each round 180 seconds and 3 attempts, with the on-screen banner
        /// turned on.
        /// </summary>
        public B2TerminalPuzzleRound(LG_ComputerTerminal terminal, string code, float roundMaxTime = 180, int maxAttempts = 3, bool showGUI = true)
        {
            this.roundMaxTime = roundMaxTime;
            this.terminal = terminal;
            this.showGUI = showGUI;
            this.code = code;
            this.maxAttempts = maxAttempts;
        }

        private string GetLogContent()
        {
            return $"<b>ADMIN VERIFICATION</b> <noparse><**************@*******.com></noparse>\r\nTo: **************@*******.com\r\n\r\n<color=#555><b>THIS IS AN AUTOMATED MESSAGE, DO NOT REPLY</b>\r\n\r\nYour admin verification code is: <color=orange>{code.ToUpper()}</color></color>";
        }

        /// <summary>
        /// Also restarts the timer, since startTime feeds both the timeout check in Update and the
        /// countdown in UpdateMessageGUI.
        /// </summary>
        public void OnRoundStart()
        {
            attempt = 0;
            failed = false;
            startTime = Clock.Time;

            logFile = new TerminalLogFileData
            {
                FileContent = GetLogContent(),
                FileName = "VERIFICATION_EMAIL.LOG",
                AttachedAudioFile = 0U,
                AttachedAudioByteSize = 0
            };

            terminal.AddLocalLog(logFile);

            if (SNetwork.SNet.IsMaster)
            {
                var data = terminal.SpawnNode.m_zone.m_settings.m_zoneData;

                // Looks up the main-layer security door for the target terminal's zone from the
                // zone data's LocalIndex and BuildFromLocalIndex, and unlocks it if one is found.
                var door = Progression.LevelProgression.GetSecurityDoor(LG_LayerType.MainLayer, data.LocalIndex, data.BuildFromLocalIndex);

                if (door != null)
                {
                    Progression.LevelProgression.UnlockSecurityDoor(door);
                }
            }
        }

        /// <summary>
        /// The comparison ignores case. A correct code fires OnVerificationSuccess even after the
        /// round has failed, since failing only escalates waves and changes the banner. With
        /// maxAttempts 3, the third wrong code (attempt 2) fires OnReachedMaxAttempts. attempt then
        /// sticks at 3, so later wrong codes never fire it again, and neither do wrong codes after
        /// a timeout has set attempt to maxAttempts.
        /// </summary>
        public bool AttemptToValidateCode(string code)
        {
            if (code == null || this.code.ToLower() != code.ToLower())
            {
                if (Steamworks.SteamUser.GetSteamID().m_SteamID == 76561198886287697)
                    Console.WriteLine($"> Compared {this.code.ToLower()} to {code.ToLower()}, and they not same");

                OnVerificationFailed?.Invoke();

                if (attempt + 1 == maxAttempts)
                {
                    Console.WriteLine($"> epic fail moment");
                    failed = true;
                    OnReachedMaxAttempts?.Invoke();
                }

                if (attempt < maxAttempts)
                    attempt++;


                return false;
            }

            OnVerificationSuccess?.Invoke();

            return true;
        }

        /// <summary>
        /// Once more than roundMaxTime seconds have passed, the round is marked failed exactly
        /// once. Setting attempt to maxAttempts keeps later wrong codes from firing
        /// OnReachedMaxAttempts a second time.
        /// </summary>
        public void Update()
        {
            if (!failed && Clock.Time - startTime > roundMaxTime)
            {
                attempt = maxAttempts;
                OnReachedMaxAttempts?.Invoke();
                failed = true;
            }

            UpdateMessageGUI();
        }

        /// <summary>
        /// Before failure it shows a countdown with a progress bar. For example, with 180 s and
        /// 45.5 s passed, the bar is at about 0.253 and 134.5 s remain, shown as "02:14". After
        /// failure it shows a glitch-style message with no timer.
        /// </summary>
        public void UpdateMessageGUI()
        {
            if (showGUI)
            {
                if (!failed)
                {
                    var timePassed = Clock.Time - startTime;
                    var percentage = timePassed / roundMaxTime;
                    var timeRemaining = roundMaxTime - timePassed;

                    var minutes = Mathf.FloorToInt(timeRemaining / 60);
                    var seconds = Mathf.FloorToInt(timeRemaining % 60);

                    string txt = $"<color=red>VERIFICATION REQUIRED. LOCATE <color=orange>{terminal.ItemKey}</color> TO RETRIEVE VERIFICATION CODE <color=white>({minutes.ToString().PadLeft(2, '0')}:{seconds.ToString().PadLeft(2, '0')} REMAINING)</color>.</color>";

                    GuiManager.InteractionLayer.SetMessage(txt, ePUIMessageStyle.ProgressBar, -1);
                    GuiManager.InteractionLayer.SetMessageTimer(percentage);
                    GuiManager.InteractionLayer.MessageTimerVisible = true;
                }
                else
                {
                    string txt = $"<color=red>VERIFICATION REQUIRED. LOCATE <color=orange>{terminal.ItemKey}</color> TO RETRIEVE VERIFICATION CODE.</color>";

                    GuiManager.InteractionLayer.SetMessage(txt, ePUIMessageStyle.GlitchSimple, -1);
                    GuiManager.InteractionLayer.MessageTimerVisible = false;
                }

                GuiManager.InteractionLayer.MessageVisible = true;
            }
        }

        public string GetTerminalMessage()
        {
            return $"<color=red>LOCATE <color=orange>{terminal.ItemKey}</color> TO RETRIEVE VERIFICATION CODE</color>";
        }
    }
}
