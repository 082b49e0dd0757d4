// Stand-in for the game's computer terminal (LevelGeneration and the types its members use): a plain terminal
// that keeps its interpreter, sound, spawn node, item key, local logs and objective flags, and an interpreter
// that keeps the commands added to it and the lines it outputs. A typed line (EvaluateInput) is split into the
// command word and up to two parameters, and a known word reaches ReceiveCommand.
using System;
using System.Collections.Generic;
using AIGraph;
using GameData;
using Player;
using UnityEngine;

public enum ePickupItemStatus
{
    PlacedInLevel
}

public enum MapperScanDataType
{
    None
}

public class BlinkingLight : MonoBehaviour { }

public enum eFloorInventoryObjectStatus
{
    Normal,
    Flag
}

public enum eFloorInventoryObjectType
{
    Normal
}

/// <summary>
/// An item listed on the terminals' floor inventory.
/// </summary>
public class iTerminalItem : MonoBehaviour
{
    public string TerminalItemKey;
    public string FloorItemLocation;
    public eFloorInventoryObjectStatus FloorItemStatus;
    public eFloorInventoryObjectType FloorItemType;
    public bool ShowInFloorInventory;
    public AIG_CourseNode SpawnNode;
    public Il2CppSystem.Func<Il2CppSystem.Collections.Generic.List<string>, Il2CppSystem.Collections.Generic.List<string>> OnWantDetailedInfo;

    public void Setup(string key) => TerminalItemKey = key;
}

namespace Player
{
    public class PlayerLocomotion : MonoBehaviour
    {
        public enum PLOC_State
        {
            Stand
        }
    }
}

namespace LevelGeneration
{
    public enum TERM_Command
    {
        None
    }

    public enum TERM_State
    {
        Sleeping,
        Awake
    }

    public enum TerminalLineType
    {
        Normal,
        ProgressWait,
        SpinningWaitDone,
        SpinningWaitNoDone
    }

    public class LG_ComputerTerminalMapLookatRevealer : MonoBehaviour { }

    public class TerminalUplinkPuzzle { }

    public class LG_ComputerTerminal : iWardenObjectiveItem
    {
        private static uint lastSyncID;

        public GameObject m_loginScreen;
        public Il2CppSystem.Collections.Generic.Dictionary<string, TerminalLogFileData> m_localLogs = new();
        public Vector3 m_position;
        public bool m_isWardenObjective;
        public ChainedPuzzles.ChainedPuzzleInstance m_chainPuzzleForWardenObjective;
        public Transform m_wardenObjectiveSecurityScanAlign;
        public LG_ComputerTerminalMapLookatRevealer m_mapLookatRevealer;
        public bool m_isSetup;
        public CellSoundPlayer m_sound = new();
        public Il2CppSystem.Collections.Generic.List<string> m_codePuzzle;
        public int m_caretBlinkOffsetFromEnd;
        public string m_currentLine;
        public PlayerAgent m_interactionSource;
        public Transform m_CameraAlign;
        public TMPro.TextMeshPro m_serial;
        public int m_serialNumber;
        public Vector3 m_orgCameraPos;
        public Quaternion m_orgCameraRot;
        public PlayerLocomotion.PLOC_State m_orgPLOCState;
        public bool m_hasInteractingPlayer;
        public ePickupItemStatus PickupItemStatus;
        public AIG_CourseNode SpawnNode;
        public uint MapperDataID;
        public MapperScanDataType DataType;
        public uint SoundEventToPlayWithAudioError;
        public uint SoundEventToPlayWithLogFile;
        public bool CustomLineBlinkEnabled;
        public string CustomLineText;
        public bool ShowCustomLine;
        public bool ShowInputLine;
        public bool AllowPressAnyKeyToContinue;
        public TerminalUplinkPuzzle UplinkPuzzle;
        public string ItemKey;
        public LG_WardenObjective_Reactor ConnectedReactor;
        public TerminalStartStateData StartStateData;
        public TERM_State CurrentStateName;
        public bool IsWaitingForAnyKeyInLinePause;
        public uint SyncID;
        public BlinkingLight m_blinker;
        public GameObject m_screen;
        public PlayerAgent PickedUpByPlayer;
        public TMPro.TextMeshPro m_text;
        public LG_ComputerTerminalCommandInterpreter m_command;
        public int m_maxTextCommandLines;
        public uint m_syncID;
        public iTerminalItem m_terminalItem;
        public Component m_terminalItemComp;
        public GameObject m_interfaceScreen;

        public override string PublicName => ItemKey;

        public void Awake() => m_command = new LG_ComputerTerminalCommandInterpreter(this);

        public void OnDestroy() { }

        public void Setup(TerminalStartStateData startStateData = null)
        {
            StartStateData = startStateData;
            SyncID = m_syncID = ++lastSyncID;
            m_serialNumber = (int)SyncID;
            ItemKey = "TERMINAL_" + m_serialNumber;
            m_isSetup = true;
        }

        public void SetupAsWardenObjectiveSpecialCommand() { }

        public void AddLocalLog(TerminalLogFileData data) => m_localLogs[data.FileName] = data;

        public Il2CppSystem.Collections.Generic.List<string> ParseLogFileContent(string fileContent)
        {
            var lines = new Il2CppSystem.Collections.Generic.List<string>();
            lines.AddRange(fileContent.Split('\n'));
            return lines;
        }

        public Il2CppSystem.Collections.Generic.Dictionary<string, TerminalLogFileData> GetLocalLogs() => m_localLogs;

        public void SetupAsWardenObjectiveTerminalUplink() { }

        public void AddLine(string line, bool spacing = true) => m_command.AddOutput(line, spacing);

        public void AddLines(Il2CppSystem.Collections.Generic.List<string> lines) => m_command.AddOutput(lines);

        public void SyncIncomdingTerminalCommand(TERM_Command cmd, string inputLine, string param1, string param2) => m_command.ReceiveCommand(cmd, inputLine, param1, param2);

        public void SyncIncomingTerminalString(string inputString) { }

        public void EnterFPSView() { }

        public void ExitFPSView() { }

        public void DoExitFPSView() { }

        public void ChangeState(TERM_State state) => CurrentStateName = state;

        public void SyncChangeState(TERM_State newState) => ChangeState(newState);

        public void Update() => m_command.UpdateQueue();

        public bool CanInteract() => true;

        public string CanInteractInformation() => string.Empty;

        public bool OnInteract(PlayerAgent interactionSource)
        {
            m_interactionSource = interactionSource;
            return true;
        }

        public void OnProximityEnter() { }

        public void OnProximityExit() { }

        public void OnDataMiningDone() { }

        public void OnReactorErrorDone() { }

        public void ActivateCodePuzzle(Il2CppSystem.Collections.Generic.List<string> puzzle) => m_codePuzzle = puzzle;

        public void DebugDraw() { }

        public override void ActivateWardenObjectiveItem() { }

        public override void DeactivateWardenObjectiveItem() { }

        public void OnWardenObjectiveSpecialCommandDone() { }
    }

    public class LG_ComputerTerminalCommandInterpreter
    {
        public LG_ComputerTerminal m_terminal;

        public int m_linesSinceCommand;

        public readonly Dictionary<string, TERM_Command> m_commandsPerString = new();

        public readonly Dictionary<TERM_Command, string> m_commandHelpStrings = new();

        /// <summary>
        /// The lines shown on the terminal's screen.
        /// </summary>
        public readonly List<string> m_outputLines = new();

        /// <summary>
        /// Runs once the lines queued for the screen are shown: a timed line shows for its time.
        /// </summary>
        public Il2CppSystem.Action OnEndOfQueue;

        private float m_queueEndTime;

        public LG_ComputerTerminalCommandInterpreter(LG_ComputerTerminal terminal) => m_terminal = terminal;

        public void AddCommand(TERM_Command cmd, string cmdString, string helpString)
        {
            m_commandsPerString[cmdString.ToUpperInvariant()] = cmd;
            m_commandHelpStrings[cmd] = helpString;
        }

        public string NewLineStart() => "> ";

        public void AddOutput(string line, bool spacing = true)
        {
            m_outputLines.Add(line);
            m_linesSinceCommand++;
            if (spacing)
            {
                m_outputLines.Add(string.Empty);
            }
        }

        public void AddOutput(Il2CppSystem.Collections.Generic.List<string> lines) => lines.ForEach(line => AddOutput(line, false));

        public void AddOutput(TerminalLineType type, string line, float time)
        {
            m_queueEndTime = Mathf.Max(m_queueEndTime, Time.time) + time;
            AddOutput(line, false);
        }

        /// <summary>
        /// Called each frame by the terminal: the end of the queue is reached once its timed lines have shown.
        /// </summary>
        public void UpdateQueue()
        {
            var onEndOfQueue = OnEndOfQueue;
            if (onEndOfQueue != null && Time.time >= m_queueEndTime)
            {
                OnEndOfQueue = null;
                onEndOfQueue.Invoke();
            }
        }

        /// <summary>
        /// A line the player typed: the first word is the command, the next two its parameters.
        /// </summary>
        public void EvaluateInput(string inputLine)
        {
            var words = inputLine.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            if (!m_commandsPerString.TryGetValue(words[0].ToUpperInvariant(), out var cmd))
            {
                AddOutput(NewLineStart() + inputLine, false);
                AddOutput($"'{words[0]}' is not a valid command.");
                return;
            }
            ReceiveCommand(cmd, inputLine, words.Length > 1 ? words[1] : string.Empty, words.Length > 2 ? words[2] : string.Empty);
        }

        /// <summary>
        /// The game's own handling of a command: the stand-in echoes the line; it has no commands of its own.
        /// </summary>
        public void ReceiveCommand(TERM_Command cmd, string inputLine, string param1, string param2)
        {
            m_linesSinceCommand = 0;
            AddOutput(NewLineStart() + inputLine, false);
        }
    }
}
