/*
 * Base class for a custom objective puzzle attached to one ExtendedTerminal. Subclasses drive it
 * through Update, which TerminalUpdatePatch calls each frame, and finish it by invoking
 * OnPuzzleSolved.
 */
using System;
using GameData;
using LevelGeneration;
using SNetwork;

namespace Fendavex.CustomTerminalPuzzles;

public class TerminalPuzzle
{
    public Action OnPuzzleSolved;

    protected ExtendedTerminal terminal;
    public ExtendedTerminal Terminal => terminal;

    internal void Init(ExtendedTerminal terminal)
    {
        this.terminal = terminal;
    }

    public virtual void Update()
    {
    }

    /// <summary>
    /// Registers the terminal as this layer's objective item and sets the objective name and
    /// location text. An override that skips base.Setup loses both this registration and the solve
    /// handler. Each call adds another handler to OnPuzzleSolved.
    /// </summary>
    public virtual void Setup()
    {
        terminal.m_isWardenObjective = true;
        WardenObjectiveManager.RegisterObjectiveItemForCollection(terminal.SpawnNode.LayerType, terminal.Terminal.Cast<iWardenObjectiveItem>());
        WardenObjectiveManager.SetObjectiveTextFragment(terminal.SpawnNode.LayerType, eWardenTextFragment.ObjectiveItemName, terminal.ItemKey);
        WardenObjectiveManager.SetObjectiveTextFragment(terminal.SpawnNode.LayerType, eWardenTextFragment.ObjectveItemLocation, terminal.SpawnNode.m_zone.NavInfo.GetFormattedText(LG_NavInfoFormat.ZoneNames_And_ServerDistance));

        OnPuzzleSolved += () =>
        {
            terminal.ObjectiveItemSolved = true;

            // Every client marks the item solved, but only the master reports it to the objective
            // manager.
            if (!SNet.IsMaster)
                return;

            WardenObjectiveManager.OnLocalPlayerSolvedObjectiveItem(terminal.SpawnNode.LayerType, terminal.Terminal.Cast<iWardenObjectiveItem>());
        };
    }
}
