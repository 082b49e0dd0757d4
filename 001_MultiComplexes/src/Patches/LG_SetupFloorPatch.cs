/*
 * Replaces LG_SetupFloor.Build while the override is active. It picks the elevator tile from the
 * datablock by the first zone's sub-complex in the first layer, spawns it as the floor's
 * transition geomorph, sets up the floor around it and queues the floor build job.
 */
using System;
using HarmonyLib;
using LevelGeneration;
using UnityEngine;

namespace MultiComplexes.Patches
{
    [HarmonyPatch(typeof(LG_SetupFloor), nameof(LG_SetupFloor.Build))]
    public static class LG_SetupFloorPatch
    {
        public static bool Prefix(LG_SetupFloor __instance, ref bool __result)
        {
            if (Plugin.OVERRIDE_BASE_GENERATION && MultiComplexResourceSetDataBlock.TryGet(Builder.ComplexResourceSetBlock, out var multiComplexDataBlock))
            {
                __result = SetupFloor(__instance, multiComplexDataBlock);
                return false;
            } else
                return true;
        }

        public static bool SetupFloor(LG_SetupFloor instance, MultiComplexResourceSetDataBlock datablock)
        {
            UnityEngine.Debug.Log(Deb.LG("LG_SetupFloor.Build"));

            // All is used when layer 0 has no zone build data.
            var subCom = ExtendedSubComplex.All;
            if (LevelGeneration.Builder.LayerBuildDatas[0].m_zoneBuildDatas != null && LevelGeneration.Builder.LayerBuildDatas[0].m_zoneBuildDatas.Count > 0)
            {
                subCom = (ExtendedSubComplex)LevelGeneration.Builder.LayerBuildDatas[0].m_zoneBuildDatas[0].SubComplex;
            }


            GameObject tile = datablock.GetElevatorTile(subCom);

            // A missing elevator tile stops generation with an exception.
            if (tile == null)
                throw new Exception("ERROR : No start tile found in LG_SetupFloor!");


            // The geomorph is spawned at the setup's position and rotation. It is then given its
            // prefab, has its areas set up and is marked placed before the floor uses it.
            LG_FloorTransition geomorph = tile.SpawnChildAndGetComp<LG_FloorTransition>(instance.m_position, instance.m_rotation);
            geomorph.m_geoPrefab = tile;
            geomorph.SetupAreas();
            geomorph.SetPlaced();
            instance.m_floor.Setup(LG_FloorType.Main, LevelGeneration.Builder.ComplexResourceSetBlock.LevelGenConfig.TransitionDirection, geomorph);
            instance.m_floor.InjectJobs();
            // The floor build job is queued in the SecDoorAndDimensionTransition batch, after the
            // floor's own jobs are injected.
            LG_Factory.InjectJob(new LG_BuildFloorJob(instance.m_floor), LG_Factory.BatchName.SecDoorAndDimensionTransition);
            return true;
        }
    }
}
