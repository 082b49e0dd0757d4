// Stand-in for the game's complex resources (GameData, AssetShards and global helpers): the complex resource set
// data block with its prefab lists, zone and balance data, and the asset shard manager, which loads a bundle at
// once and hands out one game object per asset path.
using System;
using System.Collections.Generic;
using GameData;
using LevelGeneration;
using UnityEngine;

namespace GameData
{
    public enum AssetBundleName
    {
        NONE,
        COMPLEX_MINING,
        COMPLEX_TECH,
        COMPLEX_SERVICE,
        REFINERY
    }

    public enum eSecurityGateType
    {
        Sec,
        Apex
    }

    public enum eWantedZoneHeighs
    {
        NonLowest,
        Lowest,
        Highest,
        Mid,
        ThisOne,
        MovingUp,
        MovingDown,
        ChangeStayUpperOnly,
        ChangeStayLowerOnly,
        ChangeStrictLogic
    }

    public enum eTransitionDirection
    {
        Down
    }

    public class ResourceData
    {
        public string Prefab;

        public Expedition.SubComplex SubComplex;
    }

    public class LevelGenConfig
    {
        public eTransitionDirection TransitionDirection;

        public float AltitudeOffset;
    }

    public class ActiveEnemyWaveData
    {
        public bool HasActiveEnemyWave;
    }

    public class ZoneAltitudeData
    {
        public eWantedZoneHeighs AllowedZoneAltitude;

        public float ChanceToChange;
    }

    public class ExpeditionZoneData
    {
        public eLocalZoneIndex LocalIndex;

        public eLocalZoneIndex BuildFromLocalIndex;

        public Expedition.SubComplex SubComplex;

        public eSecurityGateType SecurityGateToEnter;

        public uint ChainedPuzzleToEnter;

        public ActiveEnemyWaveData ActiveEnemyWave = new();

        public string CustomGeomorph;

        public ZoneAltitudeData AltitudeData = new();
    }

    public class LayerData
    {
        public Il2CppSystem.Collections.Generic.List<eLocalZoneIndex> ZonesWithBulkheadEntrance = new();
    }

    public class ExpeditionBalanceData
    {
        public float WeakDoorOpenChanceForWallRemoverUsed;

        public float WeakDoorUnlockedChanceForOpen;

        public float WeakDoorChanceLockWeightNoLock = 1f;

        public float WeakDoorChanceLockWeightMeleeLock;

        public float WeakDoorChanceLockWeightHackableLock;
    }

    public class ComplexResourceSetDataBlock : GameDataBlockBase<ComplexResourceSetDataBlock>
    {
        public enum LG_LadderPieceType
        {
            _05m,
            _1m,
            _2m,
            _4m,
            Bottom,
            Top
        }

        public Expedition.Complex ComplexType;
        public AssetBundleName BundleName;
        public bool RandomizeGeomorphOrder;
        public LevelGenConfig LevelGenConfig = new();

        public Il2CppSystem.Collections.Generic.List<ResourceData> GeomorphTiles_1x1 = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> GeomorphTiles_2x1 = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> GeomorphTiles_2x2 = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> SmallWeakGates = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> SmallSecurityGates = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> SmallApexGates = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> SmallBulkheadGates = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> SmallWallCaps = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> SmallDestroyedCaps = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> SmallWallAndDestroyedCaps = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> MediumWeakGates = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> MediumSecurityGates = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> MediumApexGates = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> MediumBulkheadGates = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> MediumWallCaps = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> MediumDestroyedCaps = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> MediumWallAndDestroyedCaps = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> LargeWeakGates = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> LargeSecurityGates = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> LargeApexGates = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> LargeBulkheadGates = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> LargeWallCaps = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> LargeDestroyedCaps = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> LargeWallAndDestroyedCaps = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> StraightPlugsNoGates = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> StraightPlugsWithGates = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> SingleDropPlugsNoGates = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> SingleDropPlugsWithGates = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> DoubleDropPlugsNoGates = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> DoubleDropPlugsWithGates = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> PlugCaps = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> ElevatorShafts_1x1 = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> CustomGeomorphs_Exit_1x1 = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> CustomGeomorphs_Objective_1x1 = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> CustomGeomorphs_Challenge_1x1 = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> Ladders_4m = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> Ladders_2m = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> Ladders_1m = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> Ladders_05m = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> Ladders_Bottom = new();
        public Il2CppSystem.Collections.Generic.List<ResourceData> Ladders_Top = new();

        // The game's own per-sub-complex arrays are not built in the stand-in.
        public void PrepareForBuild() { }

        public GameObject GetRandomPrefab(UnhollowerBaseLib.Il2CppReferenceArray<UnhollowerBaseLib.Il2CppReferenceArray<GameObject>> resourceArray, Expedition.SubComplex subcomplex)
        {
            GameObject[] prefabs = resourceArray[(int)subcomplex];
            return prefabs.Length == 0 ? null : prefabs[Builder.BuildSeedRandom.Range(0, prefabs.Length, "ComplexResource.GetRandomPrefab")];
        }
    }
}

namespace LevelGeneration
{
    public static class Expedition
    {
        public enum Complex
        {
            Mining,
            Tech,
            Service,
            Expedition_Start,
            ALL,
            None
        }

        /// <summary>
        /// The plug-in compares these with its own sub-complex enum by number.
        /// </summary>
        public enum SubComplex
        {
            DigSite,
            Refinery,
            Storage,
            DataCenter,
            Lab,
            All,
            Floodways,
            Gardens
        }
    }
}

namespace AssetShards
{
    public static class AssetShardManager
    {
        public static Il2CppSystem.Action OnSharedAsssetLoaded;

        public static Il2CppSystem.Action OnEnemyAssetsLoaded;

        public static Il2CppSystem.Action OnStartupAssetsLoaded;

        /// <summary>
        /// The bundles loaded, in load order.
        /// </summary>
        public static readonly List<AssetBundleName> m_loadedBundles = new();

        private static readonly Dictionary<string, GameObject> s_loadedAssets = new();

        public static void LoadAllShardsForBundleAsync(AssetBundleName bundleName, Il2CppSystem.Action callback)
        {
            m_loadedBundles.Add(bundleName);
            callback?.Invoke();
        }

        /// <summary>
        /// The asset at a path is a game object named by the path, the same one on every call.
        /// </summary>
        public static T GetLoadedAsset<T>(string path, bool debug) where T : UnityEngine.Object
        {
            if (!s_loadedAssets.TryGetValue(path, out var asset))
            {
                s_loadedAssets[path] = asset = new GameObject(path);
            }
            return asset as T;
        }
    }
}

public static class EnumUtil
{
    public static int GetValueLength<T>() where T : Enum => Enum.GetValues(typeof(T)).Length;
}

public static class GOUtil
{
    public static T CreateChildWithComponent<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent?.transform, true);
        return go.AddComponent<T>();
    }

    public static T GetInterfaceFromComp<T>(Component comp) where T : Component => comp?.GetComponent<T>();

    public static T SpawnChildAndGetComp<T>(GameObject prefab, Transform parent) where T : Component
    {
        var go = UnityEngine.Object.Instantiate(prefab, parent.position, parent.rotation, parent);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    public static T SpawnChildAndGetComp<T>(this GameObject prefab, Vector3 position, Quaternion rotation) where T : Component
    {
        var go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    public static string GetHiearchyName(this GameObject go)
    {
        if (go == null)
        {
            return string.Empty;
        }
        var parent = go.transform.parent;
        return parent == null ? go.name : parent.gameObject.GetHiearchyName() + "/" + go.name;
    }
}

/// <summary>
/// Picks an index with probability proportional to its weight, from the build seed.
/// </summary>
public class BuilderWeightedRandom
{
    private readonly List<float> weights = new();

    public void Setup(Il2CppSystem.Collections.Generic.List<float> input)
    {
        weights.Clear();
        weights.AddRange(input);
    }

    public int GetRandomIndex()
    {
        float sum = 0f;
        weights.ForEach(w => sum += w);
        float pick = Builder.BuildSeedRandom.Value("BuilderWeightedRandom") * sum;
        for (int i = 0; i < weights.Count; i++)
        {
            pick -= weights[i];
            if (pick < 0f)
            {
                return i;
            }
        }
        return weights.Count - 1;
    }
}
