// Stand-in for the game's level geometry (LevelGeneration, AIGraph, CullingSystem): areas, plugs and gates with the
// fields the gate and plug jobs read and write, doors and their locks, floors, tiles and geomorphs, marker
// spawners, and the follow-up jobs (nav, cull, AI links, locks), which are done at once.
using System;
using AIGraph;
using GameData;
using LevelGeneration;
using UnityEngine;

namespace AIGraph
{
    public class AIG_CoursePortal
    {
        public LG_Gate Gate;

        public iLG_Door_Core m_door;

        public AIG_CourseNode m_nodeLowestZoneID;

        public AIG_CourseNode GetNodeLowestZoneID() => m_nodeLowestZoneID;
    }
}

namespace CullingSystem
{
    public class iC_CullerWithCallbackOwner : Il2CppSystem.Object
    {
        public iC_CullerWithCallbackOwner(IntPtr pointer) : base(pointer) { }
    }

    public class iC_CullersWithCallbackHolder : Il2CppSystem.Object
    {
        public iC_CullersWithCallbackHolder(IntPtr pointer) : base(pointer) { }

        /// <summary>
        /// In this stub this always returns false and leaves roots unchanged.
        /// </summary>
        public bool TryGetCallbackCullerRoots(ref Il2CppSystem.Collections.Generic.List<iC_CullerWithCallbackOwner> roots) => false;
    }

    public class C_BuildCap : LG_FactoryJob
    {
        public C_BuildCap(LG_Gate gate, LG_Area from, LG_Area to) { }

        public override bool Build() => true;
    }

    public class C_PlugCrossingCuller : LG_FactoryJob
    {
        public C_PlugCrossingCuller(LG_Plug plug) { }

        public override bool Build() => true;
    }

    public class C_BuildCullerWithCallback : LG_FactoryJob
    {
        public C_BuildCullerWithCallback(iC_CullerWithCallbackOwner owner) { }

        public override bool Build() => true;
    }
}

namespace LevelGeneration
{
    /// <summary>
    /// Two builds of the game spell the gate type two ways: by door (Weak, Sec, Apex, BigWeak, Free) and by size
    /// (Small, Medium, Large). The door-bearing gates Weak, Sec and Apex share the values of Small, Medium and
    /// Large, so a gate switched on the first spelling finds its prefab through getters that know the second.
    /// </summary>
    public enum LG_GateType
    {
        Small,
        Medium,
        Large,
        BigWeak,
        Free,
        Weak = Small,
        Sec = Medium,
        Apex = Large
    }

    public enum LG_ZoneExpanderStatus
    {
        ConnectedZone,
        Blocked
    }

    public enum LG_ZoneExpanderRotation
    {
        Normal,
        Flipped
    }

    public enum eGateCapStyle
    {
        Wall,
        AllDestroyed,
        AllDestroyedWithWall
    }

    public enum eWeakLockType
    {
        None,
        MeleeLocked,
        HackableLocked
    }

    public enum LG_TileShapeType
    {
        s1x1,
        I2,
        L2,
        T
    }

    public enum LG_TileAltitude
    {
        BelowMid,
        Mid,
        AboveMid
    }

    public enum LG_FloorType
    {
        Main
    }

    public class LG_ZoneBuildData
    {
        public Expedition.SubComplex SubComplex;
    }

    public class LG_LayerBuildData
    {
        public LayerData m_layerGameData = new();

        public Il2CppSystem.Collections.Generic.List<LG_ZoneBuildData> m_zoneBuildDatas = new();
    }

    public class LG_ZoneSettings
    {
        public ExpeditionZoneData m_zoneData = new();

        public GameObject CustomGeomorphInstance;

        public bool HasCustomGeomorphPrefab => !string.IsNullOrEmpty(m_zoneData.CustomGeomorph);

        public GameObject CustomGeomorphPrefab => HasCustomGeomorphPrefab ? AssetShards.AssetShardManager.GetLoadedAsset<GameObject>(m_zoneData.CustomGeomorph, false) : null;
    }

    public class LG_Area : MonoBehaviour
    {
        public LG_Zone m_zone;

        public AIG_CourseNode m_courseNode;

        public LG_ZoneNavInfo m_navInfo = new();

        public LG_Geomorph m_geomorph;

        public Il2CppSystem.Collections.Generic.List<LG_Gate> m_gates = new();

        public Vector3 Position => transform.position;
    }

    public class LG_ZoneExpander : MonoBehaviour
    {
        public LG_Area m_linksFrom;
        public LG_Area m_linksTo;
        public LG_ZoneExpanderStatus ExpanderStatus;
        public LG_ZoneExpanderRotation ExpanderRotation;
        public AIG_CoursePortal CoursePortal;
        public Expedition.SubComplex m_subComplex;
        public bool m_isZoneSource;
        public bool m_isPartOfBacktracking;
        public bool m_wasProcessed;
    }

    public class LG_Gate : LG_ZoneExpander
    {
        public LG_GateType Type;
        public eGateCapStyle CapStyle;
        public bool ForceBulkheadGate;
        public bool ForceApexGate;
        public bool ForceSecurityGate;
        public bool ForceOpenFromStart;
        public bool HasGateWallRemover;
        public bool m_isTraversableFromStart;
        public bool m_needsBorderLinks;
        public bool m_hasBeenFlipped;
        public bool m_gateWallRemoverEnabled;
        public LG_Area ProgressionSourceArea;
        public iLG_Door_Core SpawnedDoor;

        public LG_Area OriginalParentArea => m_linksFrom;

        public void EnableGateWallRemover() => m_gateWallRemoverEnabled = true;

        /// <summary>
        /// Any area other than m_linksFrom, including null or an unrelated area, gives m_linksFrom.
        /// </summary>
        public LG_Area GetOppositeArea(LG_Area area) => area == m_linksFrom ? m_linksTo : m_linksFrom;

        /// <summary>
        /// True when the gate leads from one layer into another.
        /// </summary>
        public bool IsLayerSource(ref LG_Layer sourceLayer, ref LG_Layer targetLayer)
        {
            sourceLayer = m_linksFrom.m_zone.m_layer;
            targetLayer = m_linksTo.m_zone.m_layer;
            return sourceLayer != targetLayer;
        }
    }

    public class LG_Plug : LG_ZoneExpander
    {
        public LG_Plug m_pariedWith;

        public bool m_isCustom;

        public LG_Gate GetGate() => GetComponentInChildren<LG_Gate>();
    }

    public class LG_LoadComplexDataSetResourcesJob : LG_FactoryJob
    {
        public ComplexResourceSetDataBlock m_block;

        public bool m_loadingStarted;

        public bool m_loadingDone;

        public LG_LoadComplexDataSetResourcesJob(ComplexResourceSetDataBlock block) => m_block = block;

        /// <summary>
        /// The game's own load: the block's bundle.
        /// </summary>
        public override bool Build()
        {
            // Build is polled until it returns true. The load starts once, and later calls return
            // false until ComplexAssetBundleLoaded sets m_loadingDone.
            if (!m_loadingStarted)
            {
                m_loadingStarted = true;
                AssetShards.AssetShardManager.LoadAllShardsForBundleAsync(m_block.BundleName, (Action)ComplexAssetBundleLoaded);
            }
            return m_loadingDone;
        }

        public void ComplexAssetBundleLoaded() => m_loadingDone = true;
    }

    public class LG_BuildGateJob : LG_FactoryJob
    {
        public LG_Gate m_gate;

        public LG_Plug m_plug;

        public bool m_plugWasFlipped;

        public LG_BuildGateJob(LG_Gate gate, LG_Plug plug, bool plugWasFlipped)
        {
            m_gate = gate;
            m_plug = plug;
            m_plugWasFlipped = plugWasFlipped;
        }

        /// <summary>
        /// The game's own gate build from its single complex is not in the stand-in: the gate is only marked
        /// processed and linked for the AI.
        /// </summary>
        public override bool Build()
        {
            m_gate.m_wasProcessed = true;
            LG_Factory.InjectJob(new LG_LinkAIGateJob(m_gate), LG_Factory.BatchName.Gate);
            return true;
        }

        // The props, markers and dividers inside a prefab are not in the stand-in.
        public void SetupSpawners(GameObject go) { }

        public void ProcessDivider(GameObject go, bool flipped) { }
    }

    public class LG_BuildPlugJob : LG_FactoryJob
    {
        public LG_Plug m_plug;

        public LG_BuildPlugJob(LG_Plug plug) => m_plug = plug;

        public override bool Build()
        {
            m_plug.m_wasProcessed = true;
            return true;
        }

        public void ProcessDivider(LG_Plug plug, GameObject prefab, bool flipped) { }
    }

    // The follow-up jobs of a gate: their work (AI links, locks, nav info, floors, custom geomorph logic) is not
    // in the stand-in.
    public class LG_LinkAIGateJob : LG_FactoryJob
    {
        public LG_LinkAIGateJob(LG_Gate gate) { }

        public override bool Build() => true;
    }

    public class LG_BuildChainedPuzzleDoorLockJob : LG_FactoryJob
    {
        public LG_BuildChainedPuzzleDoorLockJob(LG_SecurityDoor door, uint chainedPuzzleID) { }

        public override bool Build() => true;
    }

    public class LG_SimpleDoorLockJob : LG_FactoryJob
    {
        public LG_SimpleDoorLockJob(LG_SecurityDoor door) { }

        public override bool Build() => true;
    }

    public class LG_SetNavInfoOnDoorJob : LG_FactoryJob
    {
        public LG_SetNavInfoOnDoorJob(LG_Gate gate, iLG_Door_Core door) { }

        public override bool Build() => true;
    }

    public class LG_BuildFloorJob : LG_FactoryJob
    {
        public LG_BuildFloorJob(LG_Floor floor) { }

        public override bool Build() => true;
    }

    public class iLG_CustomGeomorphLogic : MonoBehaviour
    {
        public void SpawnedOnFloor() { }
    }

    public class LG_CustomGeomorphBuildJob : LG_FactoryJob
    {
        public LG_CustomGeomorphBuildJob(iLG_CustomGeomorphLogic logic) { }

        public override bool Build() => true;
    }

    public class LG_CustomGeomorphPostCullingJob : LG_FactoryJob
    {
        public LG_CustomGeomorphPostCullingJob(iLG_CustomGeomorphLogic logic) { }

        public override bool Build() => true;
    }

    public class LG_TileShape
    {
        public LG_TileShapeType m_type;
    }

    public class LG_Tile
    {
        public LG_Geomorph m_geoRoot;

        public LG_TileAltitude m_altitude;

        public LG_TileShape m_shape = new();
    }

    public class LG_Cell
    {
        public LG_Tile m_grouping;
    }

    public class LG_Geomorph : MonoBehaviour
    {
        public LG_Tile m_tile;

        /// <summary>
        /// In this stub linking always succeeds, whatever the plug.
        /// </summary>
        public bool TryLink(LG_Plug plug) => true;
    }

    public class LG_FloorTransition : LG_Geomorph
    {
        public GameObject m_geoPrefab;

        public void SetupAreas() { }

        public void SetPlaced() { }
    }

    /// <summary>
    /// A floor of the level. Its cell grid is not in the stand-in: no plug leads to an external cell.
    /// </summary>
    public partial class LG_Floor : MonoBehaviour
    {
        public static int m_geoStepID;

        public LG_Tile m_startTile;

        public bool GetExternalCell(LG_Plug plug, LG_Area sourceArea, out LG_Cell cell)
        {
            cell = null;
            return false;
        }

        /// <summary>
        /// Returns a fresh shape of the default type s1x1, whatever the cell.
        /// </summary>
        public LG_TileShape GetTileShape(LG_Cell cell) => new();

        /// <summary>
        /// The altitude stays at its default BelowMid, and m_geoRoot stays null until PlaceRoot
        /// sets it.
        /// </summary>
        public LG_Tile CreateTile(LG_TileShape shape) => new() { m_shape = shape };

        public void LinksAllGates(LG_Geomorph geomorph) { }

        public void Log(string message) => Debug.Log(message);

        /// <summary>
        /// GetExternalCell always fails here, so this returns false with area null and
        /// createdGeoMorph false. allowedToAddGeomorph is ignored.
        /// </summary>
        public bool FindExternalArea(LG_Zone zone, LG_Plug plug, LG_Area sourceArea, out LG_Area area, out bool createdGeoMorph, bool allowedToAddGeomorph)
        {
            createdGeoMorph = false;
            area = null;
            return GetExternalCell(plug, sourceArea, out _);
        }

        /// <summary>
        /// type and direction are ignored here, and startGeomorph must be non-null.
        /// </summary>
        public void Setup(LG_FloorType type, eTransitionDirection direction, LG_FloorTransition startGeomorph) => m_startTile = startGeomorph.m_tile;

        public void InjectJobs() { }
    }

    public class LG_SetupFloor : LG_FactoryJob
    {
        public LG_Floor m_floor;

        public Vector3 m_position;

        public Quaternion m_rotation;

        public override bool Build() => true;
    }

    public class LG_LevelBuilder
    {
        public static LG_LevelBuilder Current = new();

        public LG_Geomorph PlaceRoot(LG_Floor floor, LG_Tile tile, GameObject prefab)
        {
            // The prefab is placed at the world origin with identity rotation. m_geoRoot is null
            // if the prefab has no LG_Geomorph component.
            tile.m_geoRoot = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity).GetComponent<LG_Geomorph>();
            return tile.m_geoRoot;
        }

        /// <summary>
        /// In this stub isCustom, forward and subComplex are ignored.
        /// </summary>
        public LG_Geomorph PlaceRoot(LG_Floor floor, LG_Tile tile, GameObject prefab, bool isCustom, Vector3 forward, Expedition.SubComplex subComplex) => PlaceRoot(floor, tile, prefab);
    }

    public class LG_MarkerProducer : MonoBehaviour
    {
        public bool DestroyedInHiearchy;
    }

    public class iLG_SpawnedInNodeHandler : MonoBehaviour
    {
        public AIG_CourseNode SpawnNode;
    }

    public class LG_MarkerComposition
    {
        public GameObject prefab;

        public float weight;
    }

    public class LG_MarkerCompositions
    {
        public Il2CppSystem.Collections.Generic.List<LG_MarkerComposition> m_comps = new();

        public bool HasComps() => m_comps.Count > 0;

        public Il2CppSystem.Collections.Generic.List<LG_MarkerComposition> GetComps() => m_comps;

        public float GetWeightSum()
        {
            float sum = 0f;
            m_comps.ForEach(c => sum += c.weight);
            return sum;
        }
    }

    public class LG_MarkerSpawner
    {
        public static string s_debugInfo;

        public LG_MarkerProducer m_producerSource;
        public GameObject m_parent;
        public GameObject m_spawnedGO;
        public LG_MarkerCompositions[] m_compsPerFunction = new LG_MarkerCompositions[Enum.GetValues(typeof(ExpeditionFunction)).Length];
        public Vector3 m_localPosition;
        public Quaternion m_localRotation = Quaternion.identity;
        public float m_rotSnap;
        public float m_rotNoise;
        public bool m_disableRotationWhenFunction;
        public int m_UID;
        public int m_dataBlockType;
        public uint m_markerDataBlockID;
        public string m_dataBlockName;

        public LG_MarkerSpawner(LG_MarkerProducer producer, bool fromProducer)
        {
            m_producerSource = producer;
            m_parent = producer.gameObject;
            // fromProducer is ignored, and each ExpeditionFunction value gets its own empty
            // composition list.
            for (int i = 0; i < m_compsPerFunction.Length; i++)
            {
                m_compsPerFunction[i] = new();
            }
        }

        /// <summary>
        /// Picks a composition by weight (randomSel in [0,1)) and spawns its prefab under the parent.
        /// </summary>
        public GameObject PickAndSpawnRandomPrefab(Il2CppSystem.Collections.Generic.List<LG_MarkerComposition> comps, float weightSum, float randomSel, Transform parent, ExpeditionFunction function, ref bool functionWasSpawned, ref string debugInfo)
        {
            // Worked case: with weights 1 and 3 the sum is 4, and randomSel 0.5 gives pick 2.
            // After the first comp pick is 1 and after the second it is -1, so the second prefab
            // is spawned. A comp with a null prefab still uses up its weight. A pick that never
            // drops below zero on a non-null prefab returns null, and debugInfo is never written.
            float pick = randomSel * weightSum;
            foreach (var comp in comps)
            {
                pick -= comp.weight;
                if (pick < 0f && comp.prefab != null)
                {
                    functionWasSpawned |= function != ExpeditionFunction.None;
                    return UnityEngine.Object.Instantiate(comp.prefab, parent.position, parent.rotation, parent);
                }
            }
            return null;
        }
    }

    public static class LG_MarkerFactory
    {
        public static readonly System.Collections.Generic.List<LG_MarkerSpawner> m_spawners = new();

        public static void Register(LG_MarkerSpawner spawner) => m_spawners.Add(spawner);
    }
}
