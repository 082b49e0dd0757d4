/*
 * In tier C expedition 0, attaches a C1ReactorPuzzle component to the spawning reactor objective
 * and runs its Setup with that reactor. This happens before the game's own SpawnedOnFloor runs;
 * the void prefix never skips the original, and other expeditions are left untouched.
 */
using UnityEngine;
using LevelGeneration;

using Fendavex.RundownExperiment.Objectives.C1;
using Fendavex.RundownExperiment.Utilities;

namespace Fendavex.RundownExperiment.Patches.Objectives
{
    internal class LG_WardenObjective_Reactor_SpawnedOnFloorPatch : CustomPatch
    {
        public LG_WardenObjective_Reactor_SpawnedOnFloorPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Prefix, typeof(LG_WardenObjective_Reactor), "SpawnedOnFloor") { }

        public static void Invoke(LG_WardenObjective_Reactor __instance)
        {
            pActiveExpedition activeExpedition = RundownManager.GetActiveExpeditionData();

            if (activeExpedition.tier == eRundownTier.TierC && activeExpedition.expeditionIndex == 0)
            {
                C1ReactorPuzzle component = __instance.gameObject.AddComponent<C1ReactorPuzzle>();
                Log.Warn("Setup shitass fuckface");
                component.Setup(__instance);
            }
        }
    }
}
