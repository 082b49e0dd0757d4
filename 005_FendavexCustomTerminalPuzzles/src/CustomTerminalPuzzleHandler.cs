/*
 * Lets other code attach custom puzzle classes to objective terminals by objective datablock ID,
 * and uses Harmony patches to take over the game's terminal objective steps for those objectives.
 * RegisterCustomPuzzle fills a registry. When level generation distributes an objective whose Type
 * casts to 100, DistributeObjectivePatch asks for a terminal function marker in each configured
 * zone. BuildFunctionMarkerHook then sets up that marker's terminal, creates a fresh puzzle from
 * the first matching registry entry and wraps the terminal in an ExtendedTerminal. After that,
 * ReceiveCommandPatch routes typed commands to the wrapper's custom commands, TerminalUpdatePatch
 * drives the puzzle each frame, and LobbyEnterPatch empties the wrapper list when the lobby is
 * entered.
 */
using System;
using System.Collections.Generic;
using GameData;
using HarmonyLib;
using LevelGeneration;
using Player;
using SNetwork;
using UnityEngine;

namespace Fendavex.CustomTerminalPuzzles;

public static class CustomTerminalPuzzleHandler
{
    /// <summary>
    /// Returns a new puzzle from the first registered entry whose ID matches data's persistentID,
    /// or null when none does. If two types are registered for ID 42, only the earlier one is ever
    /// created.
    /// </summary>
    private static TerminalPuzzle GetTerminalPuzzle(WardenObjectiveDataBlock data)
    {
        for (int i = 0; i < customPuzzles.Count; i++)
        {
            ICustomPuzzleInfo puzzle = customPuzzles[i];

            if (puzzle.Verify(data))
            {
                return puzzle.CreatePuzzle();
            }
        }

        return null;
    }

    /// <summary>
    /// Registers type T for the objective datablock with this persistent ID; duplicate
    /// registrations are not rejected.
    /// </summary>
    public static void RegisterCustomPuzzle<T>(uint objectivePersistentID) where T : TerminalPuzzle, new()
    {
        RegisterCustomPuzzle(new CustomPuzzleInfo<T>(objectivePersistentID));
    }

    private static void RegisterCustomPuzzle(ICustomPuzzleInfo puzzle)
    {
        if (puzzle != null)
        {
            customPuzzles.Add(puzzle);
        }
    }

    private static List<ICustomPuzzleInfo> customPuzzles = new();

    private interface ICustomPuzzleInfo
    {
        bool Verify(WardenObjectiveDataBlock data);
        TerminalPuzzle CreatePuzzle();
        Type GetPuzzleType();
    }

    /// <summary>
    /// Stores only the objective ID, and each CreatePuzzle call builds a new T, so every terminal
    /// gets its own puzzle state. Verify returns false for a null datablock.
    /// </summary>
    private struct CustomPuzzleInfo<T> : ICustomPuzzleInfo where T : TerminalPuzzle, new()
    {
        private uint persistentID;

        public CustomPuzzleInfo(uint persistentID)
        {
            this.persistentID = persistentID;
        }

        public bool Verify(WardenObjectiveDataBlock data)
        {
            return data != null && data.persistentID == persistentID;
        }

        TerminalPuzzle ICustomPuzzleInfo.CreatePuzzle() => new T();
        public Type GetPuzzleType() => typeof(T);
        public T CreatePuzzle() => new T();
    }

    [HarmonyPatch(typeof(LG_FunctionMarkerBuilder), nameof(LG_FunctionMarkerBuilder.SetupFunctionGO))]
    private static class BuildFunctionMarkerHook
    {
        /// <summary>
        /// Harmony prefix: returning false skips the game's SetupFunctionGO. It takes over only
        /// when the marker's object holds a terminal, the marker is a warden objective, the layer's
        /// active objective has Type 100 and a registered puzzle matches. In every other case it
        /// returns true and the original runs.
        /// </summary>
        public static bool Prefix(LG_FunctionMarkerBuilder __instance, LG_LayerType layer, GameObject GO)
        {
            LG_ComputerTerminal terminal = GO.GetComponentInChildren<LG_ComputerTerminal>();

            if (terminal != null)
            {
                if (__instance.m_isWardenObjective)
                {
                    WardenObjectiveDataBlock data = WardenObjectiveManager.ActiveWardenObjective(layer);

                    switch ((int)data.Type)
                    {
                        case 100:
                            TerminalPuzzle puzzle = GetTerminalPuzzle(data);

                            if (puzzle != null)
                            {
                                // The terminal is set up and listed in its zone before it is
                                // wrapped, because wrapping runs the puzzle's Init and Setup, and
                                // the base Setup reads the terminal's SpawnNode and ItemKey.
                                terminal.Setup(__instance.m_terminalStartStateData);
                                __instance.m_node.m_zone.TerminalsSpawnedInZone.Add(terminal);

                                terminal.SetupAsWardenObjectiveTerminalPuzzle(puzzle);

                                if (__instance.m_localTerminalLogFiles != null)
                                {
                                    for (int i = 0; i < __instance.m_localTerminalLogFiles.Count; i++)
                                    {
                                        TerminalLogFileData file = __instance.m_localTerminalLogFiles[i];

                                        // Log files with a null or empty FileName are left out.
                                        if (!string.IsNullOrEmpty(file.FileName))
                                            terminal.AddLocalLog(file);
                                    }
                                }

                                return false;
                            }

                            break;
                    }
                }
            }

            return true;
        }
    }

    [HarmonyPatch(typeof(LG_ComputerTerminalCommandInterpreter), nameof(LG_ComputerTerminalCommandInterpreter.ReceiveCommand))]
    private static class ReceiveCommandPatch
    {
        /// <summary>
        /// Harmony prefix: for a wrapped terminal, the command enum is compared as an int with each
        /// custom command ID. The first match echoes the input, clears the line count and any-key
        /// pause, runs the command, plays the positive sound and skips the original. Other
        /// commands, and terminals with no wrapper, go to the game.
        /// </summary>
        public static bool Prefix(LG_ComputerTerminalCommandInterpreter __instance, TERM_Command cmd, string inputLine, string param1, string param2)
        {
            ExtendedTerminal terminal = ExtendedTerminal.GetTerminal(__instance.m_terminal.Pointer);

            if (terminal != null)
            {
                int cmdID = (int)cmd;

                for (int i = 0; i < terminal.Commands.Count; i++)
                {
                    TerminalCommand command = terminal.Commands[i];

                    if (command.CommandID == cmdID)
                    {
                        __instance.m_linesSinceCommand = 0;
                        __instance.m_terminal.IsWaitingForAnyKeyInLinePause = false;
                        __instance.AddOutput(__instance.NewLineStart() + inputLine, false);
                        command.OnReceiveCommand(inputLine, param1, param2);
                        __instance.m_terminal.m_sound.Post(AK.EVENTS.TERMINAL_EXECUTE_POSITIVE);
                        return false;
                    }
                }
            }

            return true;
        }
    }

    [HarmonyPatch(typeof(LG_Distribute_WardenObjective), nameof(LG_Distribute_WardenObjective.Build))]
    private static class DistributeObjectivePatch
    {
        /// <summary>
        /// Harmony prefix: for Type 100 it does the distribution itself, sets __result to true and
        /// returns false, so the original Build is skipped. Other types, or a layer without
        /// objective data, fall through to the game.
        /// </summary>
        public static bool Prefix(LG_Distribute_WardenObjective __instance, ref bool __result)
        {
            if (WardenObjectiveManager.TryGetWardenObjectiveDataForLayer(__instance.m_layer.m_type, out WardenObjectiveDataBlock data))
            {
                switch ((int)data.Type)
                {
                    case 100:
                        __instance.m_dataBlockData = data;

                        // Layer types other than main, secondary and third are only logged.
                        switch (__instance.m_layer.m_type)
                        {
                            case LG_LayerType.MainLayer:
                                __instance.m_objDataForLayer = RundownManager.ActiveExpedition.MainLayerData.ObjectiveData;
                                break;
                            case LG_LayerType.SecondaryLayer:
                                __instance.m_objDataForLayer = RundownManager.ActiveExpedition.SecondaryLayerData.ObjectiveData;
                                break;
                            case LG_LayerType.ThirdLayer:
                                __instance.m_objDataForLayer = RundownManager.ActiveExpedition.ThirdLayerData.ObjectiveData;
                                break;
                            default:
                                Debug.LogError("LG_Distribute_WardenObjective did NOT handle the layer type " + __instance.m_layer.m_type);
                                break;
                        }

                        ExpeditionInTierData expeditionData = RundownManager.ActiveExpedition;

                        // Each entry of ZonePlacementDatas is a group of alternative zones. A
                        // one-entry group is used as is; otherwise Builder.SessionSeedRandom picks
                        // an index below Count. For example, groups [[A], [B, C, D]] give A plus
                        // one of B, C or D.
                        for (int i = 0; i < __instance.m_objDataForLayer.ZonePlacementDatas.Count; i++)
                        {
                            Il2CppSystem.Collections.Generic.List<ZonePlacementData> dataForLayer = __instance.m_objDataForLayer.ZonePlacementDatas[i];

                            ZonePlacementData zonedata = null;

                            if (dataForLayer.Count == 1)
                                zonedata = dataForLayer[0];
                            else
                                zonedata = dataForLayer[Builder.SessionSeedRandom.Range(0, dataForLayer.Count, "TryGetRandomPlacementZone_Determine wardenobjective zone")];

                            bool foundZone = false;
                            for (int j = 0; j < __instance.m_layer.m_zones.Count; j++)
                            {
                                LG_Zone zone = __instance.m_layer.m_zones[j];
                                // The first layer zone with the chosen LocalIndex gets a terminal
                                // function marker using the entry's weights. If no zone matches,
                                // the group is logged and skipped.
                                if (zone.LocalIndex == zonedata.LocalIndex)
                                {
                                    foundZone = true;

                                    ZonePlacementWeights weights = zonedata.Weights;
                                    Debug.Log(Deb.LG(">>>> TryGetRandomPlacementZone.  Determine wardenobjective zone. Found zone with LocalIndex " + zone.LocalIndex + ", seleced from: " + dataForLayer + " placementData: " + zonedata, 0f));
                                    __instance.FindFunctionMarkerInZoneAndUseAsWardenObjective(zone, weights, data, expeditionData, ExpeditionFunction.Terminal);
                                    break;
                                }
                            }

                            if (!foundZone)
                                Debug.LogError("Warning, CustomTerminalPuzzle could NOT select a valid placement zone, is the placement info correct!? Skipping placement...");
                        }

                        __result = true;
                        return false;
                    default:
                        break;
                }
            }

            return true;
        }
    }

    [HarmonyPatch(typeof(LG_ComputerTerminal), nameof(LG_ComputerTerminal.Update))]
    private static class TerminalUpdatePatch
    {
        /// <summary>
        /// Harmony postfix: after each terminal Update, it runs the wrapped puzzle's Update.
        /// Terminals without a wrapper, and wrappers without a puzzle, are passed over.
        /// </summary>
        public static void Postfix(LG_ComputerTerminal __instance)
        {
            ExtendedTerminal terminal = ExtendedTerminal.GetTerminal(__instance.Pointer);

            terminal?.Puzzle?.Update();
        }
    }

    [HarmonyPatch(typeof(GS_Lobby), nameof(GS_Lobby.Enter))]
    private static class LobbyEnterPatch
    {
        /// <summary>
        /// Emptying the list on entering the lobby keeps wrappers from a finished level from
        /// matching terminals built for the next one.
        /// </summary>
        public static void Postfix()
        {
            ExtendedTerminal.ClearExtendedTerminals();
        }
    }
}
