/*
 * Last state of a round: players have the round's codeTime to find the code and IP logged on the
 * code terminal and upload them from the upload terminal. Running out of time sets the manual fail
 * flag and returns the reactor to None.
 */
using GameData;
using LevelGeneration;
using Fendavex.CustomTerminalPuzzles;
using Fendavex.RundownExperiment.TerminalPuzzles;
using UnityEngine;

namespace Fendavex.RundownExperiment.TerminalPuzzles
{
    public class C1R_VerifyAndUpload : C1R_Base
    {
        public string code;
        public string ip;
        public LG_ComputerTerminal codeTerminal;
        public CustomTerminalPuzzles.ExtendedTerminal uploadTerminal;

        public C1R_VerifyAndUpload(C1ExtendedReactorPuzzle reactor) : base(reactor) { }

        private float startTime;
        public float verificationTime;

        public override void Enter()
        {
            base.Enter();
            var round = reactor.GetCurrentRound();
            code = round.code;
            ip = round.ip;
            codeTerminal = round.codeTerminal;
            // Converted to an extended terminal so it can take the custom REACTOR_UPLOAD command.
            uploadTerminal = round.uploadTerminal.SetupAsExtendedTerminal();

            startTime = Clock.Time;
            verificationTime = round.codeTime;

            // A failed round can be retried through the scan and Startup, so this state can be
            // entered again for the same round.
            if (!round.addedLogsAndCommands)
            {
                // Named after the round index, so the first round's file is REACTOR_RESULTS_0.LOG.
                round.codeTerminal.AddLocalLog(new TerminalLogFileData()
                {
                    FileContent = "<b>YOUR REACTOR VERIFICATION CODE: <color=orange>" + code + "</color></b>\r\n\r\n" +
                                  "Upload code to <color=red>" + ip + "</color>",
                    FileName = string.Format("REACTOR_RESULTS_{0}.LOG", reactor.CurrentRound),
                    AttachedAudioByteSize = 0,
                    AttachedAudioFile = 0
                });
                uploadTerminal.AddCustomCommand(new C1ExtendedReactorPuzzle.ReactorUploadCommand(reactor, code, ip));

                round.addedLogsAndCommands = true;
            }
        }

        public override void Update()
        {
            base.Update();
            float time = Mathf.Clamp(Clock.Time - startTime, 0f, verificationTime);
            float progress = Mathf.Clamp01(time / verificationTime);
            SetGUIMessage(string.Format("REACTOR TEST COMPLETE. ({0} of {1}) FIND RESULT CODE AND IP FROM <color=orange>{2}</color> AND UPLOAD THE CODE TO THE IP IN <color=orange>{3}</color> {4}", reactor.CurrentRound, reactor.MaxRounds, codeTerminal.ItemKey, uploadTerminal.ItemKey, GetTimeString(time)));
            SetTimerProgress(progress);
            // A correct upload leaves this state through NextRound first; reaching the limit fails
            // the round instead.
            if (time >= verificationTime)
            {
                RundownExperimentHooks.manualFail = true;
                reactor.ChangeState(C1RStateName.None);
            }
        }
    }
}
