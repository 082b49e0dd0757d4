/*
 * Adds a C1 puzzle job to level generation and runs custom code for it. When the navigation-info
 * job builds in tier C expedition 0, a new LG_LateGeomorphBuildJob is created, its native pointer
 * is saved in LG_DistributeC1PuzzleJob.JobInstance, and the job is queued in the
 * WardenObjectives_PostSpawn batch. The Build and GetName prefixes recognise that job by comparing
 * pointers. For it they substitute LG_DistributeC1PuzzleJob's build and name and skip the
 * originals; every other late geomorph job runs unchanged.
 */
using UnityEngine;
using LevelGeneration;
using Fendavex.RundownExperiment.Objectives.C1;

namespace Fendavex.RundownExperiment.Patches.Objectives
{
    internal class LG_LateGeomorphBuildJob_BuildPatch : CustomPatch
    {
        public LG_LateGeomorphBuildJob_BuildPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Prefix, typeof(LG_LateGeomorphBuildJob), "Build") { }

        public static bool Invoke(LG_LateGeomorphBuildJob __instance, ref bool __result)
        {
            if(__instance != null && LG_DistributeC1PuzzleJob.JobInstance == __instance.Pointer)
            {
                // Whatever Build returns goes back to the factory as Build's result, so its
                // value decides whether the job counts as built.
                __result = LG_DistributeC1PuzzleJob.Build(__instance);
                return false;
            }

            return true;
        }
    }

    internal class LG_LateGeomorphBuildJob_GetNamePatch : CustomPatch
    {
        public LG_LateGeomorphBuildJob_GetNamePatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Prefix, typeof(LG_LateGeomorphBuildJob), "GetName") { }

        public static bool Invoke(LG_LateGeomorphBuildJob __instance, ref string __result)
        {
            if (__instance != null && LG_DistributeC1PuzzleJob.JobInstance == __instance.Pointer)
            {
                // nameof yields the plain class name LG_DistributeC1PuzzleJob, which callers
                // receive as this job's name.
                __result = nameof(LG_DistributeC1PuzzleJob);
                return false;
            }

            return true;
        }
    }

    internal class LG_GenerateNavigationInfoJobPatch : CustomPatch
    {
        public LG_GenerateNavigationInfoJobPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Prefix, typeof(LG_GenerateNavigationInfoJob), "Build") { }

        /// <summary>
        /// Void prefix, so the game's navigation build always runs after it.
        /// </summary>
        public static void Invoke()
        {
            pActiveExpedition activeExpedition = RundownManager.GetActiveExpeditionData();

            if (activeExpedition.tier == eRundownTier.TierC && activeExpedition.expeditionIndex == 0)
            {
                var puzzleJob = new LG_LateGeomorphBuildJob(null, Expedition.SubComplex.All);
                LG_DistributeC1PuzzleJob.JobInstance = puzzleJob.Pointer;
                LG_Factory.InjectJob(puzzleJob, LG_Factory.BatchName.WardenObjectives_PostSpawn);
            }
        }
    }
}
