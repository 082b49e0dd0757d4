/*
 * Replaces a marker spawner's random prefab spawn when the base-generation override is on and a
 * multi-complex datablock exists. It uses the compositions registered for the requested expedition
 * function, falling back to those for None when that function has none. It spawns one through the
 * spawner's weighted PickAndSpawnRandomPrefab, then sets its local position and rotation,
 * reparents it and renames it. It returns true whenever a composition list was found, even if
 * nothing was spawned.
 */
using HarmonyLib;
using LevelGeneration;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace MultiComplexes.Patches
{
    public class LG_MarkerSpawnerPatch
    {
        /// <summary>
        /// Uses the same prefix pattern as the floor patch: false skips the game's method, and
        /// __result carries the return value.
        /// </summary>
        public static bool Prefix(LG_MarkerSpawner __instance,  
            ref bool __result, 
            GameData.ExpeditionFunction func, 
            float randomSel, 
            float randomRot, 
            float randomRotNoise, 
            ref bool functionWasSpawned, 
            out GameObject spawnedGO)
        {
            if (Plugin.OVERRIDE_BASE_GENERATION && MultiComplexResourceSetDataBlock.TryGet(Builder.ComplexResourceSetBlock, out var multiComplexDataBlock))
            {
                __result = SpawnRandomPrefab(__instance, 
                    multiComplexDataBlock, 
                    func, 
                    randomSel, 
                    randomRot, 
                    randomRotNoise, 
                    ref functionWasSpawned, 
                    out spawnedGO);
                return false;
            } else
            {
                spawnedGO = null!;
                return true;
            }
        }

        public static bool SpawnRandomPrefab(LG_MarkerSpawner instance, MultiComplexResourceSetDataBlock datablock, GameData.ExpeditionFunction func, 
            float randomSel, 
            float randomRot, 
            float randomRotNoise, 
            ref bool functionWasSpawned, 
            out GameObject spawnedGO, bool debug = false)
        {
            if (debug) UnityEngine.Debug.Log("SpawnRandomPrefab func:" + func.ToString() + " type: " + instance.m_dataBlockType + " id: "  + instance.m_markerDataBlockID + " producer: " + instance.m_producerSource.name);

            GameData.ExpeditionFunction expeditionFunction = func;
            // A function with no compositions falls back to the None list, which is checked again
            // below.
            if (!instance.m_compsPerFunction[(int)expeditionFunction].HasComps())
            {
                expeditionFunction = GameData.ExpeditionFunction.None;
            }

            if (debug) UnityEngine.Debug.Log($">> HasComps for func: {expeditionFunction} has: {instance.m_compsPerFunction[(int)expeditionFunction].HasComps()}");

            string debugInfo = default!;
            if (instance.m_compsPerFunction[(int)expeditionFunction].HasComps())
            {

                instance.m_spawnedGO = instance.PickAndSpawnRandomPrefab(instance.m_compsPerFunction[(int)expeditionFunction].GetComps(), 
                    instance.m_compsPerFunction[(int)expeditionFunction].GetWeightSum(), 
                    randomSel, 
                    instance.m_parent.transform, 
                    expeditionFunction, 
                    ref functionWasSpawned, ref debugInfo);
                // The pick's debug text is kept in the static s_debugInfo so that the error path
                // below can add to it and log it.
                LG_MarkerSpawner.s_debugInfo = debugInfo;

                if (debug) UnityEngine.Debug.Log($">> >> m_spawnedGO: {instance.m_spawnedGO}");

                if (instance.m_spawnedGO != null)
                {
                    instance.m_spawnedGO.transform.localPosition = instance.m_localPosition;
                    // Snapping applies only with a positive snap step, and only when no function
                    // was requested or the spawner allows rotation for functions.
                    if (instance.m_rotSnap > 0 && (func == GameData.ExpeditionFunction.None || !instance.m_disableRotationWhenFunction))
                    {
                        // randomRot is scaled to a step index, rounded, and multiplied back by the
                        // step. For example, a snap of 90 and randomRot 0.6 give 0.6 * 4 = 2.4,
                        // rounded to 2, which yields 180 degrees.
                        int snappedRot = Mathf.RoundToInt(Mathf.RoundToInt(randomRot * (360f / instance.m_rotSnap)) * instance.m_rotSnap);
                        // The rotation builds up in m_localRotation and is only applied to the
                        // object after the noise step.
                        instance.m_localRotation *= Quaternion.Euler(Vector3.up * snappedRot);
                        instance.m_spawnedGO.name += "_rot_" + snappedRot;
                    }

                    if (instance.m_rotNoise > 0.0)
                    {
                        // The noise in degrees is m_rotNoise scaled by randomRotNoise: 10 * 0.5
                        // gives a 5-degree turn about the up axis.
                        float rotNoise = instance.m_rotNoise * randomRotNoise;
                        instance.m_localRotation *= Quaternion.Euler(Vector3.up * rotNoise);
                        instance.m_spawnedGO.name += "_rotNoise_" + rotNoise;
                    }

                    instance.m_spawnedGO.transform.localRotation = instance.m_localRotation;
                    if (instance.m_producerSource != null)
                    {
                        // worldPositionStays keeps the pose set under m_parent when the object
                        // moves under the producer source.
                        instance.m_spawnedGO.transform.SetParent(instance.m_producerSource.transform, worldPositionStays: true);
                    }

                    instance.m_spawnedGO.name += "_GO_UID:" + instance.m_UID;
                }
                else if (expeditionFunction != 0)
                {
                    // This path is reached when nothing spawned for a function whose value is not
                    // zero. The producer's name is appended to the shared debug text before the
                    // error is logged.
                    if (instance.m_producerSource != null)
                        LG_MarkerSpawner.s_debugInfo += " MakerProducerSource: " + instance.m_producerSource.name;

                    UnityEngine.Debug.LogError("LG_MarkerSpawner.SpawnRandomPrefab, got null GO from a function (" + expeditionFunction.ToString() + ") spawner, this is not allowed! debugInfo: " + LG_MarkerSpawner.s_debugInfo);
                }

                // Returns true even when the spawned object is null.
                spawnedGO = instance.m_spawnedGO;
                return true;
            }
            // Reached only when neither the requested function nor None has compositions.
            UnityEngine.Debug.Log("WARNING! LG_MarkerSpawner.SpawnRandomPrefab.Could not find composition with function: " + expeditionFunction.ToString() + " in marker " + instance.m_dataBlockName + "(" + instance.m_markerDataBlockID + ") Producer: " + (instance.m_producerSource?.gameObject).GetHiearchyName());
            spawnedGO = null!;
            return false;
        }
    }
}
