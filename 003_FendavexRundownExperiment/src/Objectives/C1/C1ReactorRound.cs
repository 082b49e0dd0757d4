/*
 * Runs one stage of the reactor puzzle. C1ReactorRound keeps an array of state objects indexed by
 * the round's state name, forwards each frame to the current one, and owns three helpers: one
 * places the result code, one sets the upload target and one binds the management terminal. The
 * helpers are created in Setup, bound to terminals in OnGenerationComplete, and then told about
 * round entry, round exit and each state change, so that call order is required. C1ReactorWave
 * tracks one timed enemy wave: it spawns the wave on the master and measures on every peer how
 * long the wave has run.
 */
using CustomLevelProgression;
using CustomLevelProgression.Networking;
using Fendavex.CustomTerminalPuzzles;
using Fendavex.RundownExperiment.Objectives.C1.Commands;
using Fendavex.RundownExperiment.Objectives.C1.Config;
using Fendavex.RundownExperiment.Utilities;
using Fendavex.RundownExperiment.Utils;
using LevelGeneration;
using Player;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fendavex.RundownExperiment.Objectives.C1
{
    public class C1ReactorRound
    {
        public C1ReactorPuzzle Reactor { get; set; }
        public C1ReactorPuzzleRoundSettings Settings { get; set; }
        public int Seed { get; set; }
        public int RoundIndex { get; set; }
        public C1ReactorRoundCode Code { get; set; }
        public C1ReactorRoundUpload Upload { get; set; }
        public C1ReactorRoundManagement Management { get; set; }

        /// <summary>
        /// Slot 0 stays null, so while the state value is 0 CurrentState is null and both Update
        /// and OnStateChange skip it.
        /// </summary>
        private C1RR_Base[] states;
        private C1ReactorRoundStateName m_stateName;

        public virtual bool Preparing => m_stateName == C1ReactorRoundStateName.Preparing;
        public virtual bool WarmingUp => m_stateName == C1ReactorRoundStateName.Warmup;
        public virtual bool Waves => m_stateName == C1ReactorRoundStateName.Waves;
        public virtual bool Verification => m_stateName == C1ReactorRoundStateName.Verification;
        public C1ReactorRoundStateName CurrentStateName => m_stateName;
        /// <summary>
        /// Throws if the state value is 5 or higher (Failed, which sits past Verification), since
        /// the array holds only five slots.
        /// </summary>
        public C1RR_Base CurrentState => states[(int)m_stateName];

        public string LogFile { get; set; }

        public C1ReactorRound(int roundIndex, C1ReactorPuzzle reactor, C1ReactorPuzzleRoundSettings settings)
        {
            RoundIndex = roundIndex;
            Reactor = reactor;
            states = new C1RR_Base[5];
            states[0] = null;
            states[1] = new C1RR_Preparing();
            states[2] = new C1RR_Warmup();
            states[3] = new C1RR_Waves();
            states[4] = new C1RR_Verification();
            Settings = settings;
        }

        /// <summary>
        /// Does not switch the state itself: it asks the reactor to perform a
        /// ChangeReactorRoundState interaction carrying the target and offset, and OnStateChange is
        /// what actually exits and enters states. A request for the state that is already current
        /// does nothing.
        /// </summary>
        public void ChangeStateSync(C1ReactorRoundStateName state, float offset = 0.0f)
        {
            if (state == m_stateName) return;
            Reactor.AttemptInteract(eC1ReactorInteractionType.ChangeReactorRoundState, null, null, 0, offset, state);
        }

        /// <summary>
        /// Exits the old state before the name changes and enters the new one after, passing offset
        /// on so the new state's clock starts that many seconds in the past. For example, Preparing
        /// overrunning its 30 s by 0.2 s hands 0.2 to Warmup, whose start time becomes Time.time -
        /// 0.2.
        /// </summary>
        public void OnStateChange(C1ReactorRoundStateName state, float offset = 0.0f)
        {
            if (CurrentState != null)
                CurrentState.Exit();
            m_stateName = state;
            if (CurrentState != null)
                CurrentState.Enter(offset);
        }

        /// <summary>
        /// Fixed header; Code.OnRoundEnter appends the result code and, when the on-screen message
        /// hides it, the upload address.
        /// </summary>
        public string GenerateBaseLogFile()
        {
            return $"<b>Nuclear Reactor Results</b>\r\n> Cooling status: <color=green>OK</color>\r\n> Power generation: <color=green>OK</color>\r\n> Operational status: <color=yellow>UNSTABLE</color>\r\n> Power demands met: <color=green>YES</color>\r\n> Number of halts: <color=yellow>1</color>\r\n\r\n";
        }
        
        /// <summary>
        /// Requires Setup first, since Code, Upload and Management are created there.
        /// </summary>
        public virtual void OnGenerationComplete()
        {
            Code.Setup(this);
            Upload.Setup(this);
            Management.Setup(this);
        }

        /// <summary>
        /// Code goes first but reads Upload.DisplayIP and IPAddress, which only Upload.Setup
        /// assigns, so OnGenerationComplete must have run.
        /// </summary>
        public virtual void OnRoundEnter()
        {
            Code.OnRoundEnter();
            Upload.OnRoundEnter();
            Management.OnRoundEnter();
        }

        public virtual void OnRoundExit()
        {
            Code.OnRoundExit();
            Upload.OnRoundExit();
            Management.OnRoundExit();
        }

        /// <summary>
        /// States read round.Settings in their Setup, so Settings must already be assigned, as the
        /// constructor does.
        /// </summary>
        public virtual void Setup()
        {
            Code = new C1ReactorRoundCode();
            Upload = new C1ReactorRoundUpload();
            Management = new C1ReactorRoundManagement();
            foreach (var state in states)
                if (state != null)
                    state.Setup(this);
        }

        public void Update()
        {
            CurrentState?.Update();
        }
    }

    /// <summary>
    /// Chooses the round's result code and, when settings ask for it and a terminal is found, puts
    /// it in a log file on that terminal instead of in the on-screen message.
    /// </summary>
    public class C1ReactorRoundCode
    {
        public C1ReactorRound Round { get; set; }
        public string Code { get; set; }
        public bool IsCodeInTerminal { get; set; }
        public C1ReactorPuzzle.ITerminalInfo Terminal { get; set; }

        public C1ReactorRoundCode()
        {

        }

        /// <summary>
        /// The IP line is added only when the on-screen message will not show the address, so
        /// players read it from this log instead.
        /// </summary>
        public void OnRoundEnter()
        {
            if (IsCodeInTerminal)
            {
                var file = $"{Round.GenerateBaseLogFile()}Result Code: <color=orange>{Code}</color>";
                if (!Round.Upload.DisplayIP)
                    file += $"\nUpload to: <color=orange>{Round.Upload.IPAddress}</color>";
                Round.LogFile = file;
                Log.Error("Log file: " + Round.LogFile);
                Terminal.OnRoundStart();
            }
        }

        public void OnRoundExit()
        {
        }

        public void OnPreparing()
        {
        }

        public void OnWarmup()
        {
        }

        public void OnWaves()
        {
        }

        /// <summary>
        /// Terminal is null when no code terminal was requested or found, so the log is added only
        /// when one exists; its text was built in OnRoundEnter.
        /// </summary>
        public void OnVerification()
        {
            if (Terminal != null)
            {
                Debug.Log($"Add log to {Terminal.Terminal.ItemKey}");
                Terminal.Terminal.Terminal.AddLocalLog(new GameData.TerminalLogFileData()
                {
                    AttachedAudioByteSize = 0,
                    AttachedAudioFile = 0,
                    PlayerDialogToTriggerAfterAudio = 0,
                    FileContent = Round.LogFile,
                    FileName = "REACTOR_RESULTS.LOG"
                });
                Terminal.OnVerificationStart();
            }
        }

        /// <summary>
        /// IsCodeInTerminal ends up true only when the setting asks for it and GetCodeTerminal
        /// returns a terminal; otherwise the verification message shows the code itself.
        /// </summary>
        public void Setup(C1ReactorRound round)
        {
            Round = round;
            Code = SerialGenerator.GetCodeWord();
            if (round.Settings.VerificationSettings.CodeInTerminal)
            {
                // Attempt to find terminal
                Terminal = round.Reactor.GetCodeTerminal(Round.Reactor.Random);
                IsCodeInTerminal = Terminal != null;
            }
            else
                IsCodeInTerminal = false;
            if (IsCodeInTerminal)
                Terminal.OnTerminalSetup();
        }
    }

    /// <summary>
    /// Falls back to a ReactorTerminalInfo on the reactor when no management terminal is returned,
    /// so Terminal is non-null after Setup and OnRoundEnter can use it unchecked.
    /// </summary>
    public class C1ReactorRoundManagement
    {
        public C1ReactorRound Round { get; set; }
        public C1ReactorPuzzle.ITerminalInfo Terminal { get; set; }

        public C1ReactorRoundManagement()
        {
        }

        public void OnRoundEnter()
        {
            Terminal.OnRoundStart();
        }

        public void OnRoundExit()
        {
        }

        public void OnPreparing()
        {
        }

        public void OnWarmup()
        {
        }

        public void OnWaves()
        {
        }

        public void OnVerification()
        {
            Terminal.OnVerificationStart();
        }

        public void Setup(C1ReactorRound round)
        {
            Round = round;
            Terminal = Round.Reactor.GetManagementTerminal(Round.Reactor.Random);
            if (Terminal == null)
                Terminal = new C1ReactorPuzzle.ReactorTerminalInfo(round.Reactor);
            Terminal.OnTerminalSetup();
        }
    }

    /// <summary>
    /// Owns the round's upload address and upload command, and checks uploads against the round's
    /// code.
    /// </summary>
    public class C1ReactorRoundUpload
    {
        public C1ReactorRound Round { get; set; }
        public C1ReactorPuzzle.ITerminalInfo Terminal { get; set; }

        public string IPAddress { get; set; }
        public bool DisplayIP { get; set; }

        public ReactorUploadCommand UploadCommand { get; set; }

        public C1ReactorRoundUpload()
        {
        }

        public void OnRoundEnter()
        {
            Terminal.OnRoundStart();
        }

        /// <summary>
        /// Removes the command that OnVerification added, so uploading is available only from
        /// verification until the round ends.
        /// </summary>
        public void OnRoundExit()
        {
            Terminal.Terminal.Commands.Remove(UploadCommand);
        }

        public void OnPreparing()
        {
        }

        public void OnWarmup()
        {
        }

        public void OnWaves()
        {
        }

        public void OnVerification()
        {
            Terminal.Terminal.AddCustomCommand(UploadCommand);
            Terminal.OnVerificationStart();
        }

        /// <summary>
        /// Each attempt waits connectTime, then succeeds only if the address matches and the
        /// reactor is still in verification; otherwise it prints a timeout and retries, up to
        /// maxAttempts. For example, a wrong address with 3 attempts of 2 s prints three timeouts
        /// over 6 s and ends. A right address connects on the first attempt, waits
        /// connectionCodeTime, rechecks the status and compares codes.
        /// </summary>
        IEnumerator OnAttemptUploadSequence(string ip, string code)
        {
            var connectTime = Round.Settings.VerificationSettings.ConnectTime;
            var maxAttempts = Round.Settings.VerificationSettings.MaxConnectAttempts;
            var connectionCodeTime = Round.Settings.VerificationSettings.ConnectionCodeTime;
            Terminal.Terminal.AddOutput((TerminalLineType)4, "Attempting to connect to <color=orange>" + ip + "</color>", connectTime);
            for (int i = 0; i < maxAttempts; i++)
            {
                yield return new WaitForSeconds(connectTime);
                if (ip == IPAddress && Round.Reactor.Status == eC1ReactorStatus.Verification)
                {
                    Terminal.Terminal.AddOutput(TerminalLineType.Normal, "Received response from <color=orange>" + ip + "</color>", connectionCodeTime);
                    Terminal.Terminal.m_sound.Post(AK.EVENTS.TERMINAL_EXECUTE_POSITIVE);
                    yield return new WaitForSeconds(connectionCodeTime);
                    if (Round.Reactor.Status == eC1ReactorStatus.Verification)
                    {
                        // The typed code is lowercased before an exact comparison, so input case
                        // is ignored as long as the stored code is lowercase; only a match starts
                        // the next round.
                        if (Round.Code.Code == code.ToLower())
                        {
                            Terminal.Terminal.AddOutput($"[{ip}] <color=green>VALIDATED DEBUG CODE</color>");
                            Terminal.Terminal.m_sound.Post(AK.EVENTS.TERMINAL_EXECUTE_POSITIVE);
                            Round.Reactor.AttemptInteract(eC1ReactorInteractionType.StartNextRound);
                        }
                        else
                        {
                            Terminal.Terminal.AddOutput($"[{ip}] <color=red>UNKNOWN DEBUG CODE</color>");
                            Terminal.Terminal.m_sound.Post(AK.EVENTS.TERMINAL_EXECUTE_NEGATIVE);
                        }
                    }
                    Terminal.Terminal.AddOutput("");
                    Terminal.Terminal.AddOutput("Connection with <color=orange>" + ip + "</color> closed...");
                    Terminal.Terminal.AddOutput("");
                    // Any response ends the loop, matched or not, so a wrong code needs a fresh
                    // upload.
                    break;
                }
                else
                {
                    Terminal.Terminal.AddOutput(TerminalLineType.Normal, $"<color=red>Request timed out</color>", 5);
                    Terminal.Terminal.m_sound.Post(AK.EVENTS.TERMINAL_EXECUTE_NEGATIVE);
                }
            }
        }

        /// <summary>
        /// Starts the sequence above as a coroutine; AttemptUpload instead routes an UploadCode
        /// interaction through the reactor.
        /// </summary>
        public void OnAttemptUpload(string ip, string code)
        {
            CoroutineHandler.Add(OnAttemptUploadSequence(ip, code), false);
        }

        public void AttemptUpload(string ip, string code)
        {
            Round.Reactor.AttemptInteract(eC1ReactorInteractionType.UploadCode, code, ip);
        }

        /// <summary>
        /// Generates a new address each round, and falls back to a ReactorTerminalInfo so Terminal
        /// is non-null afterwards.
        /// </summary>
        public void Setup(C1ReactorRound round)
        {
            UploadCommand = new ReactorUploadCommand(round.Reactor);
            Round = round;
            IPAddress = SerialGenerator.GetIpAddress();
            DisplayIP = round.Settings.VerificationSettings.DisplayIP;
            Terminal = Round.Reactor.GetUploadTerminal(Round.Reactor.Random);
            if (Terminal == null)
                Terminal = new C1ReactorPuzzle.ReactorTerminalInfo(round.Reactor);
            Terminal.OnTerminalSetup();
        }
    }

    /// <summary>
    /// running marks that the wave's timer is live, m_spawnTime is when it counts as started, and
    /// eventIDS holds the master's spawned event ids for Stop.
    /// </summary>
    public class C1ReactorWave
    {
        private float m_spawnTime;
        private bool running;
        private List<ushort> eventIDS;

        public C1ReactorPuzzleWaveInfo Settings { get; set; }
        public C1ReactorPuzzle Reactor { get; set; }

        public C1ReactorWave(C1ReactorPuzzleWaveInfo settings, C1ReactorPuzzle reactor)
        {
            Settings = settings;
            eventIDS = new List<ushort>();
            Reactor = reactor;
        }

        /// <summary>
        /// On the master, running turns true if at least one spawn succeeds; a second call while
        /// running starts nothing new but resets the start time.
        /// </summary>
        public void Spawn(float offset)
        {
            ushort eventID = 0;
            if (!running && NET.IsMaster)
                foreach (var settings in Settings.Spawns)
                    if (Mastermind.Mastermind.Current.TriggerSurvivalWave(Reactor.ConnectedReactor.SpawnNode, settings.SettingsID, settings.PopulationID, ref eventID, SurvivalWaveSpawnType.InRelationToClosestAlivePlayer, Settings.Delay, true, false, default(Vector3)))
                    {
                        running = true;
                        eventIDS.Add(eventID);
                    }
            // A client spawns nothing but tracks the wave's time as the master does.
            if (!NET.IsMaster)
                running = true;
            // Subtracting offset backdates the start by the previous wave's overrun.
            if (running)
                m_spawnTime = Time.time - offset;
        }

        /// <summary>
        /// Returns true while the wave has run less than Settings.SpawnTime; once that is reached
        /// it returns false and writes the overrun to offset. For example, a wave spawned at 100 s
        /// with SpawnTime 20 returns false at 120.5 s with offset 0.5. A wave that never started
        /// returns false at once, leaving offset alone.
        /// </summary>
        public bool Active(ref float offset)
        {
            if (running)
            {
                float time = Time.time - m_spawnTime - Settings.SpawnTime;
                if (time >= 0.0f)
                {
                    offset = time;
                    return false;
                }
                offset = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Events are stopped only when settings ask for it or force is set; running and the id
        /// list are reset either way, and a wave that is not running is left untouched.
        /// </summary>
        public void Stop(bool force = false)
        {
            if (running)
            {
                if (Settings.StopWaveOnEnd || force)
                    foreach (var id in eventIDS)
                        if (Mastermind.Mastermind.Current.TryGetEvent(id, out var @event))
                            @event.StopEvent();
                running = false;
                eventIDS.Clear();
            }
        }
    }
}
