/*
 * After a terminal's OnProximityEnter runs, looks up the ExtendedTerminal that wraps it by native
 * pointer. The event is forwarded only when that terminal carries a B2TerminalPuzzle; terminals
 * without a wrapper or with another puzzle are ignored.
 */
using LevelGeneration;
using UnityEngine;
using Fendavex.CustomTerminalPuzzles;
using Fendavex.RundownExperiment.Objectives.B2;

namespace Fendavex.RundownExperiment.Patches.LG
{
    internal class LG_ComputerTerminalProximity_Patch : CustomPatch
    {
        public LG_ComputerTerminalProximity_Patch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(LG_ComputerTerminal), "OnProximityEnter") { }

        public static void Invoke(LG_ComputerTerminal __instance)
        {
            ExtendedTerminal terminal = ExtendedTerminal.GetTerminal(__instance.Pointer);
            if (terminal != null && terminal.Puzzle is B2TerminalPuzzle puzzle)
            {
                puzzle.OnProximityEnter();
            }
        }
    }
}
