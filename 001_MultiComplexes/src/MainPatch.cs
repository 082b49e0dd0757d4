/*
 * Replaces the level generator's complex-resource load step with a Harmony prefix that always
 * returns false, so the game's own Build body does not run and this code chooses which asset
 * bundle shards get loaded. The first call prepares the builder's resource set and starts an
 * asynchronous shard load picked from its complex type. For Expedition_Start it chains the mining,
 * tech and service bundles one after another and, after the last one finishes, repopulates the
 * matching MultiComplexResourceSetDataBlock before signalling the job. Every call reports the
 * job's m_loadingDone flag as its result.
 */
using System;
using GameData;
using HarmonyLib;
using LevelGeneration;
using UnityEngine;

namespace MultiComplexes
{
    [HarmonyPatch(typeof(LG_LoadComplexDataSetResourcesJob), nameof(LG_LoadComplexDataSetResourcesJob.Build))]
    public static class MainPatch
    {
        public static bool Prefix(LG_LoadComplexDataSetResourcesJob __instance, ref bool __result)
        {
            LG_Factory.DEBUG_LOG(LG_Factory.LogDetailLevel.Highest, "LG_LoadComplexDataSetResources " + __instance.GetName());

            // Only the first call starts loading. m_loadingStarted is set before returning, so
            // later calls skip straight to reporting m_loadingDone.
            if (!__instance.m_loadingStarted)
            {
                Debug.Log("FROM PATCH: Loading not started");
                var bundleName = AssetBundleName.NONE;
                Builder.ComplexResourceSetBlock.PrepareForBuild();
                switch (Builder.ComplexResourceSetBlock.ComplexType)
                {
                    case Expedition.Complex.Mining:
                        Debug.Log("FROM PATCH: LG_LoadComplexDataSetResources -> MINING");
                        bundleName = AssetBundleName.COMPLEX_MINING;
                        break;
                    case Expedition.Complex.Service:
                        Debug.Log("FROM PATCH: LG_LoadComplexDataSetResources -> SERVICE");
                        bundleName = AssetBundleName.COMPLEX_SERVICE;
                        break;
                    case Expedition.Complex.Tech:
                        Debug.Log("FROM PATCH: LG_LoadComplexDataSetResources -> TECH");
                        bundleName = AssetBundleName.COMPLEX_TECH;
                        break;
                    case Expedition.Complex.Expedition_Start:
                        Debug.Log("FROM PATCH: LG_LoadComplexDataSetResources -> SERVICE & MINING");
                        // The callbacks are declared innermost first because each one refers to
                        // the next. At run time mining's callback starts tech and tech's starts
                        // service. Only service's callback signals the job, so
                        // ComplexAssetBundleLoaded runs once, after all three bundles have loaded.
                        Action onServiceLoad = () =>
                            {
                                Debug.Log("FROM PATCH: Loaded SERVICE");
                                // For an Expedition_Start block, TryGet creates or reuses the
                                // cached multi-complex set. Both populate passes then run over
                                // each of its definitions, in the same Initial-then-Full order
                                // that GetOrAddSubComplex uses. Either branch ends by signalling
                                // the job.
                                if (MultiComplexResourceSetDataBlock.TryGet(__instance.m_block, out var customBlock))
                                {
                                    customBlock.PopulateInitialResourceArrays();
                                    customBlock.PopulateFullResourceArrays();
                                    __instance.ComplexAssetBundleLoaded();
                                }
                                else
                                {
                                    __instance.ComplexAssetBundleLoaded();
                                }
                            };

                        Action onTechLoad = () =>
                            {
                                Debug.Log("FROM PATCH: Loaded TECH");
                                AssetShards.AssetShardManager.LoadAllShardsForBundleAsync(AssetBundleName.COMPLEX_SERVICE,
                                    onServiceLoad);
                            };

                        Action onMiningLoad = () =>
                            {
                                Debug.Log("FROM PATCH: Loaded MINING");
                                AssetShards.AssetShardManager.LoadAllShardsForBundleAsync(AssetBundleName.COMPLEX_TECH,
                                    onTechLoad);
                            };
                        AssetShards.AssetShardManager.LoadAllShardsForBundleAsync(AssetBundleName.COMPLEX_MINING, onMiningLoad);


                        // Set here as well because this case returns early and never reaches the
                        // shared code below. The result is whatever m_loadingDone holds at this
                        // moment.
                        __instance.m_loadingStarted = true;
                        __result = __instance.m_loadingDone;
                        return false;
                    // An unmatched complex type leaves bundleName as NONE. The error below is then
                    // also logged, no load is started, and m_loadingStarted is still set.
                    default:
                        Debug.LogError(Builder.ComplexResourceSetBlock.name + " complexType + " +
                                       Builder.ComplexResourceSetBlock.ComplexType +
                                       " does not match an asset bundle, needs to be matched in code here.");
                        break;
                }

                if (bundleName != AssetBundleName.NONE)
                {
                    // In the single-bundle case the job's own ComplexAssetBundleLoaded serves as
                    // the completion callback.
                    AssetShards.AssetShardManager.LoadAllShardsForBundleAsync(bundleName,
                        (Action)__instance.ComplexAssetBundleLoaded);
                }
                else
                {
                    Debug.LogError("LG_LoadComplexDataSetResourcesJob, got bundleName NONE from Builder.ComplexResourceSetBlock: " +
                                     Builder.ComplexResourceSetBlock);
                }

                __instance.m_loadingStarted = true;
            }

            __result = __instance.m_loadingDone;
            return false;
        }
    }
}
