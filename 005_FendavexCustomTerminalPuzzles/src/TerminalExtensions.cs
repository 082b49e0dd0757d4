/*
 * Extension methods on the game terminal: two of them create or look up an ExtendedTerminal by
 * SyncID, and the AddOutput overloads write through the terminal's command interpreter.
 */
using System;
using GameData;
using LevelGeneration;
using UnhollowerBaseLib;
using UnityEngine;

namespace Fendavex.CustomTerminalPuzzles;

public static class TerminalExtensions
{
    /// <summary>
    /// If a wrapper with the same SyncID already exists, this returns without attaching the given
    /// puzzle. The existing wrapper keeps its puzzle, or its lack of one, and the new puzzle is
    /// never set up. Otherwise the new wrapper runs the puzzle's Init and Setup during construction
    /// and is then added to the list.
    /// </summary>
    public static void SetupAsWardenObjectiveTerminalPuzzle(this LG_ComputerTerminal terminal, TerminalPuzzle puzzle)
    {
        Console.WriteLine($"> Setting {terminal.ItemKey} as a warden objective terminal puzzle");

        foreach (ExtendedTerminal t in ExtendedTerminal.extendedTerminals)
        {
            if (t.SyncID == terminal.SyncID)
            {
                return;
            }
        }

        ExtendedTerminal newTerminal = new(puzzle, terminal);
        ExtendedTerminal.extendedTerminals.Add(newTerminal);
    }

    /// <summary>
    /// Returns the wrapper already listed for this SyncID, or creates and lists one without a
    /// puzzle.
    /// </summary>
    public static ExtendedTerminal SetupAsExtendedTerminal(this LG_ComputerTerminal terminal)
    {
        foreach (ExtendedTerminal t in ExtendedTerminal.extendedTerminals)
        {
            if (t.SyncID == terminal.SyncID)
            {
                return t;
            }
        }

        ExtendedTerminal newTerminal = new(null, terminal);
        ExtendedTerminal.extendedTerminals.Add(newTerminal);

        return newTerminal;
    }

    public static void AddOutput(this LG_ComputerTerminal terminal, string line, bool spacing = true)
    {
        terminal.m_command.AddOutput(line, spacing);
    }

    public static void AddOutput(this LG_ComputerTerminal terminal, Il2CppSystem.Collections.Generic.List<string> lines)
    {
        terminal.m_command.AddOutput(lines);
    }

    public static void AddOutput(this LG_ComputerTerminal terminal, TerminalLineType type, string line, float time)
    {
        terminal.m_command.AddOutput(type, line, time);
    }
}
