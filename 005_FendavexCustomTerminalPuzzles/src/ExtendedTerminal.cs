/*
 * Wraps a game terminal in a managed object that adds an optional TerminalPuzzle and a list of
 * custom TerminalCommand objects, and keeps every wrapper in one static list. The patches find
 * wrappers by native pointer through GetTerminal, the extension methods find them by SyncID, and
 * the explicit cast compares terminal references. The cast and SetupAsExtendedTerminal create and
 * register a puzzle-less wrapper when none is found. Most members just forward to the wrapped
 * LG_ComputerTerminal or its command interpreter, so puzzle and command code can work through one
 * object.
 */
using System;
using System.Collections.Generic;
using GameData;
using LevelGeneration;
using Player;
using UnhollowerBaseLib;
using UnityEngine;

namespace Fendavex.CustomTerminalPuzzles;

public class ExtendedTerminal
{
    /// <summary>
    /// Shared with the extension methods, which add to it directly, and emptied on plugin load and
    /// on entering the lobby. Lookups scan it front to back, so the first wrapper added for a
    /// terminal is the one found.
    /// </summary>
    internal static List<ExtendedTerminal> extendedTerminals = new();

    private LG_ComputerTerminal terminal;
    private TerminalPuzzle puzzle;
    private List<TerminalCommand> commands;

    public LG_ComputerTerminal Terminal => terminal;
    public TerminalPuzzle Puzzle => puzzle;
    public List<TerminalCommand> Commands => commands;

    /// <summary>
    /// Creates the command list before touching the puzzle, so a puzzle's Setup override can
    /// already call AddCustomCommand. With a null puzzle the wrapper holds only commands. The
    /// constructor does not add itself to extendedTerminals; callers do that.
    /// </summary>
    public ExtendedTerminal(TerminalPuzzle puzzle, LG_ComputerTerminal terminal)
    {
        commands = new List<TerminalCommand>();

        this.terminal = terminal;
        this.puzzle = puzzle;

        if (puzzle != null)
        {
            // Init must come before Setup, because the base Setup reads the wrapped terminal
            // through the puzzle's terminal field.
            puzzle.Init(this);
            puzzle.Setup();
        }
    }

    /// <summary>
    /// These properties and the methods below store nothing themselves: every read and write goes
    /// straight to the wrapped terminal, so the game sees changes at once.
    /// </summary>
    public GameObject m_loginScreen { get => terminal.m_loginScreen; set => terminal.m_loginScreen = value; }
    public Il2CppSystem.Collections.Generic.Dictionary<string, TerminalLogFileData> m_localLogs { get => terminal.m_localLogs; set => terminal.m_localLogs = value; }
    public Vector3 m_position { get => terminal.m_position; set => terminal.m_position = value; }
    public bool m_isWardenObjective { get => terminal.m_isWardenObjective; set => terminal.m_isWardenObjective = value; }
    public ChainedPuzzles.ChainedPuzzleInstance m_chainPuzzleForWardenObjective { get => terminal.m_chainPuzzleForWardenObjective; set => terminal.m_chainPuzzleForWardenObjective = value; }
    public Transform m_wardenObjectiveSecurityScanAlign { get => terminal.m_wardenObjectiveSecurityScanAlign; set => terminal.m_wardenObjectiveSecurityScanAlign = value; }
    public LG_ComputerTerminalMapLookatRevealer m_mapLookatRevealer { get => terminal.m_mapLookatRevealer; set => terminal.m_mapLookatRevealer = value; }
    public bool m_isSetup { get => terminal.m_isSetup; set => terminal.m_isSetup = value; }
    public CellSoundPlayer m_sound { get => terminal.m_sound; set => terminal.m_sound = value; }
    public Il2CppSystem.Collections.Generic.List<string> m_codePuzzle { get => terminal.m_codePuzzle; set => terminal.m_codePuzzle = value; }
    public int m_caretBlinkOffsetFromEnd { get => terminal.m_caretBlinkOffsetFromEnd; set => terminal.m_caretBlinkOffsetFromEnd = value; }
    public string m_currentLine { get => terminal.m_currentLine; set => terminal.m_currentLine = value; }
    public PlayerAgent m_interactionSource { get => terminal.m_interactionSource; set => terminal.m_interactionSource = value; }
    public Transform m_CameraAlign { get => terminal.m_CameraAlign; set => terminal.m_CameraAlign = value; }
    public TMPro.TextMeshPro m_serial { get => terminal.m_serial; set => terminal.m_serial = value; }
    public int m_serialNumber { get => terminal.m_serialNumber; set => terminal.m_serialNumber = value; }
    public Vector3 m_orgCameraPos { get => terminal.m_orgCameraPos; set => terminal.m_orgCameraPos = value; }
    public Quaternion m_orgCameraRot { get => terminal.m_orgCameraRot; set => terminal.m_orgCameraRot = value; }
    public PlayerLocomotion.PLOC_State m_orgPLOCState { get => terminal.m_orgPLOCState; set => terminal.m_orgPLOCState = value; }
    public bool m_hasInteractingPlayer { get => terminal.m_hasInteractingPlayer; set => terminal.m_hasInteractingPlayer = value; }
    public ePickupItemStatus PickupItemStatus { get => terminal.PickupItemStatus; set => terminal.PickupItemStatus = value; }
    public AIGraph.AIG_CourseNode SpawnNode => terminal.SpawnNode;
    public string PublicName => terminal.PublicName;
    public uint MapperDataID { get => terminal.MapperDataID; set => terminal.MapperDataID = value; }
    public MapperScanDataType DataType => terminal.DataType;
    public uint SoundEventToPlayWithAudioError { get => terminal.SoundEventToPlayWithAudioError; set => terminal.SoundEventToPlayWithAudioError = value; }
    public uint SoundEventToPlayWithLogFile { get => terminal.SoundEventToPlayWithLogFile; set => terminal.SoundEventToPlayWithLogFile = value; }
    public bool CustomLineBlinkEnabled { get => terminal.CustomLineBlinkEnabled; set => terminal.CustomLineBlinkEnabled = value; }
    public string CustomLineText { get => terminal.CustomLineText; set => terminal.CustomLineText = value; }
    public bool ShowCustomLine { get => terminal.ShowCustomLine; set => terminal.ShowCustomLine = value; }
    public bool ShowInputLine { get => terminal.ShowInputLine; set => terminal.ShowInputLine = value; }
    public bool AllowPressAnyKeyToContinue { get => terminal.AllowPressAnyKeyToContinue; set => terminal.AllowPressAnyKeyToContinue = value; }
    public TerminalUplinkPuzzle UplinkPuzzle { get => terminal.UplinkPuzzle; set => terminal.UplinkPuzzle = value; }
    public string ItemKey { get => terminal.ItemKey; set => terminal.ItemKey = value; }
    public LG_WardenObjective_Reactor ConnectedReactor { get => terminal.ConnectedReactor; set => terminal.ConnectedReactor = value; }
    public TerminalStartStateData StartStateData { get => terminal.StartStateData; set => terminal.StartStateData = value; }
    public TERM_State CurrentStateName { get => terminal.CurrentStateName; set => terminal.CurrentStateName = value; }
    public bool IsWaitingForAnyKeyInLinePause { get => terminal.IsWaitingForAnyKeyInLinePause; set => terminal.IsWaitingForAnyKeyInLinePause = value; }
    public uint SyncID { get => terminal.SyncID; set => terminal.SyncID = value; }
    public BlinkingLight m_blinker { get => terminal.m_blinker; set => terminal.m_blinker = value; }
    public GameObject m_screen { get => terminal.m_screen; set => terminal.m_screen = value; }
    public bool ObjectiveItemSolved { get => terminal.ObjectiveItemSolved; set => terminal.ObjectiveItemSolved = value; }
    public PlayerAgent PickedUpByPlayer { get => terminal.PickedUpByPlayer; set => terminal.PickedUpByPlayer = value; }
    public TMPro.TextMeshPro m_text { get => terminal.m_text; set => terminal.m_text = value; }
    public LG_ComputerTerminalCommandInterpreter m_command { get => terminal.m_command; set => terminal.m_command = value; }
    public int m_maxTextCommandLines { get => terminal.m_maxTextCommandLines; set => terminal.m_maxTextCommandLines = value; }
    public uint m_syncID { get => terminal.m_syncID; set => terminal.m_syncID = value; }
    public iTerminalItem m_terminalItem { get => terminal.m_terminalItem; set => terminal.m_terminalItem = value; }
    public Component m_terminalItemComp { get => terminal.m_terminalItemComp; set => terminal.m_terminalItemComp = value; }
    public GameObject m_interfaceScreen { get => terminal.m_interfaceScreen; set => terminal.m_interfaceScreen = value; }

    public void Awake() => terminal.Awake();
    public void OnDestroy() => terminal.OnDestroy();
    public void Setup(TerminalStartStateData startStateData = null) => terminal.Setup(startStateData);
    public void SetupAsWardenObjectiveSpecialCommand() => terminal.SetupAsWardenObjectiveSpecialCommand();
    public void AddLocalLog(TerminalLogFileData data) => terminal.AddLocalLog(data);
    public Il2CppSystem.Collections.Generic.List<string> ParseLogFileContent(string fileContent) => terminal.ParseLogFileContent(fileContent);
    public Il2CppSystem.Collections.Generic.Dictionary<string, TerminalLogFileData> GetLocalLogs() => terminal.GetLocalLogs();
    public void SetupAsWardenObjectiveTerminalUplink() => terminal.SetupAsWardenObjectiveTerminalUplink();
    public void AddLine(string line, bool spacing = true) => terminal.AddLine(line, spacing);
    public void AddLines(Il2CppSystem.Collections.Generic.List<string> lines) => terminal.AddLines(lines);
    public void SyncIncomdingTerminalCommand(TERM_Command cmd, string inputLine, string param1, string param2) => terminal.SyncIncomdingTerminalCommand(cmd, inputLine, param1, param2);
    public void SyncIncomingTerminalString(string inputString) => terminal.SyncIncomingTerminalString(inputString);
    public void EnterFPSView() => terminal.EnterFPSView();
    public void ExitFPSView() => terminal.ExitFPSView();
    public void DoExitFPSView() => terminal.DoExitFPSView();
    public void ChangeState(TERM_State state) => terminal.ChangeState(state);
    public void SyncChangeState(TERM_State newState) => terminal.SyncChangeState(newState);
    public void Update() => terminal.Update();
    public bool CanInteract() => terminal.CanInteract();
    public string CanInteractInformation() => terminal.CanInteractInformation();
    public bool OnInteract(PlayerAgent interactionSource) => terminal.OnInteract(interactionSource);
    public void OnProximityEnter() => terminal.OnProximityEnter();
    public void OnProximityExit() => terminal.OnProximityExit();
    public void OnDataMiningDone() => terminal.OnDataMiningDone();
    public void OnReactorErrorDone() => terminal.OnReactorErrorDone();
    public void ActivateCodePuzzle(Il2CppSystem.Collections.Generic.List<string> puzzle) => terminal.ActivateCodePuzzle(puzzle);
    public void DebugDraw() => terminal.DebugDraw();
    public void ActivateWardenObjectiveItem() => terminal.ActivateWardenObjectiveItem();
    public void DeactivateWardenObjectiveItem() => terminal.DeactivateWardenObjectiveItem();
    public void OnWardenObjectiveSpecialCommandDone() => terminal.OnWardenObjectiveSpecialCommandDone();
    /// <summary>
    /// Native object pointer of the wrapped terminal; this is the key GetTerminal compares against.
    /// </summary>
    public nint Pointer => terminal.Pointer;
    public Il2CppSystem.Type GetIl2CppType() => terminal.GetIl2CppType();
    public T Cast<T>() where T : Il2CppObjectBase => terminal.Cast<T>();
    public T TryCast<T>() where T : Il2CppObjectBase => terminal.TryCast<T>();
    public T Unbox<T>() where T : unmanaged => terminal.Unbox<T>();

    /// <summary>
    /// The command is listed first, then Init registers its ID and text with the terminal's command
    /// interpreter, then Setup runs. From then on ReceiveCommandPatch routes that ID here. If two
    /// commands share an ID, both are kept, but only the earlier one receives input.
    /// </summary>
    public void AddCustomCommand(TerminalCommand command)
    {
        commands.Add(command);
        command.Init(this);
        command.Setup();
    }

    /// <summary>
    /// Returns the first command that is a T or derives from it, or null when there is none. With
    /// two matches, the one added earlier is returned.
    /// </summary>
    public T GetCommand<T>() where T : TerminalCommand
    {
        for (int i = 0; i < commands.Count; i++)
        {
            TerminalCommand command = commands[i];

            if (command is T c)
                return c;
        }

        return null;
    }

    /// <summary>
    /// The AddOutput overloads write through the terminal's command interpreter rather than through
    /// the terminal itself.
    /// </summary>
    public void AddOutput(string line, bool spacing = true)
    {
        m_command.AddOutput(line, spacing);
    }

    public void AddOutput(Il2CppSystem.Collections.Generic.List<string> lines)
    {
        m_command.AddOutput(lines);
    }

    public void AddOutput(TerminalLineType type, string line, float time)
    {
        m_command.AddOutput(type, line, time);
    }

    /// <summary>
    /// Returns the live list, not a copy, so any change the caller makes affects every later
    /// lookup.
    /// </summary>
    public static List<ExtendedTerminal> GetExtendedTerminals() => extendedTerminals;

    internal static void ClearExtendedTerminals()
    {
        extendedTerminals.Clear();
    }

    /// <summary>
    /// Linear search by native pointer. It returns null for a terminal that was never wrapped, and
    /// the patches then leave that terminal to the game.
    /// </summary>
    public static ExtendedTerminal GetTerminal(IntPtr pointer)
    {
        for (int i = 0; i < extendedTerminals.Count; i++)
        {
            ExtendedTerminal terminal = extendedTerminals[i];

            if (terminal.Terminal.Pointer == pointer)
            {
                return terminal;
            }
        }

        return null;
    }

    /// <summary>
    /// A null terminal throws. Otherwise the existing wrapper whose Terminal equals this one is
    /// returned. If there is none, a wrapper with no puzzle is made, added to the list and
    /// returned, so casting the same terminal twice yields the same wrapper.
    /// </summary>
    public static explicit operator ExtendedTerminal(LG_ComputerTerminal terminal)
    {
        if (terminal == null)
            throw new NullReferenceException();

        for (int i = 0; i < extendedTerminals.Count; i++)
        {
            ExtendedTerminal t = extendedTerminals[i];
            if (t.Terminal == terminal)
            {
                return t;
            }
        }

        ExtendedTerminal extended = new(null, terminal);
        extendedTerminals.Add(extended);

        return extended;
    }
}
