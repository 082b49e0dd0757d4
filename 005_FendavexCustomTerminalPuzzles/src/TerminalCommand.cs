/*
 * Base class for a custom terminal command with a fixed numeric ID, command text and help text.
 * Subclasses override Setup and OnReceiveCommand, which ReceiveCommandPatch calls when a typed
 * command's ID matches.
 */
using System;
using LevelGeneration;

namespace Fendavex.CustomTerminalPuzzles;

public class TerminalCommand
{
    protected ExtendedTerminal terminal;

    private readonly int commandID;
    private readonly string cmdString;
    private readonly string helpString;

    public int CommandID => commandID;
    public string CMDString => cmdString;
    public string HelpString => helpString;

    public TerminalCommand(int commandID, string cmdString, string helpString)
    {
        this.commandID = commandID;
        this.cmdString = cmdString;
        this.helpString = helpString;
    }

    /// <summary>
    /// Called by ExtendedTerminal.AddCustomCommand. The int ID is cast to the game's command enum
    /// so the interpreter can recognise the typed text.
    /// </summary>
    internal void Init(ExtendedTerminal terminal)
    {
        this.terminal = terminal;

        Console.WriteLine($"> Registering custom command (ID: {commandID}, CMD: {cmdString})");
        this.terminal.m_command.AddCommand((TERM_Command)commandID, cmdString, helpString);
    }

    public virtual void Setup()
    {
    }

    public virtual void OnReceiveCommand(string inputLine, string param1, string param2)
    {
    }
}
