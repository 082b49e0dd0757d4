/*
 * Holds the prefab choices for one sub-complex and hands out level-generation pieces from them.
 * Callers fill the public ResourceData lists, typically with ExtractData, TryAdd and TryAddAll.
 * PopulateInitialResourceArrays then loads only elevator shafts, while PopulateFullResourceArrays
 * loads every list into a private GameObject array at the same index and builds a path-to-prefab
 * dictionary for custom geomorphs. The Get methods pick from those arrays by tile shape, gate
 * size, plug kind or ladder piece, using Builder.BuildSeedRandom or a per-shape round-robin
 * cursor. Getters read only arrays already loaded, so each must follow the matching populate call.
 */
using System.Collections.Generic;
using GameData;
using LevelGeneration;
using UnityEngine;

namespace MultiComplexes;

public class SubComplexDefinition
{
    /// <summary>
    /// Each private array stays null until a populate call loads it, then holds at index i the
    /// asset loaded for entry i of the public list of the same name.
    /// </summary>
    private GameObject[] m_geomorphTiles_1x1;
    private GameObject[] m_geomorphTiles_2x1;
    private GameObject[] m_geomorphTiles_2x2;

    private GameObject[] m_smallWeakGates;
    private GameObject[] m_smallSecurityGates;
    private GameObject[] m_smallApexGates;
    private GameObject[] m_smallBulkheadGates;
    private GameObject[] m_smallWallCaps;
    private GameObject[] m_smallDestroyedCaps;
    private GameObject[] m_smallWallAndDestroyedCaps;

    private GameObject[] m_mediumWeakGates;
    private GameObject[] m_mediumSecurityGates;
    private GameObject[] m_mediumApexGates;
    private GameObject[] m_mediumBulkheadGates;
    private GameObject[] m_mediumWallCaps;
    private GameObject[] m_mediumDestroyedCaps;
    private GameObject[] m_mediumWallAndDestroyedCaps;

    private GameObject[] m_largeWeakGates;
    private GameObject[] m_largeSecurityGates;
    private GameObject[] m_largeApexGates;
    private GameObject[] m_largeBulkheadGates;
    private GameObject[] m_largeWallCaps;
    private GameObject[] m_largeDestroyedCaps;
    private GameObject[] m_largeWallAndDestroyedCaps;

    private GameObject[] m_straightPlugsNoGates;
    private GameObject[] m_straightPlugsWithGates;
    private GameObject[] m_singleDropPlugsNoGates;
    private GameObject[] m_singleDropPlugsWithGates;
    private GameObject[] m_doubleDropPlugsNoGates;
    private GameObject[] m_doubleDropPlugsWithGates;
    private GameObject[] m_plugCaps;

    private GameObject[] m_elevatorShafts_1x1;

    private GameObject[] m_customGeomorphs_Exit_1x1;
    private GameObject[] m_customGeomorphs_Objective_1x1;
    private GameObject[] m_customGeomorphs_Challenge_1x1;

    private GameObject[] m_ladders_05m;
    private GameObject[] m_ladders_1m;
    private GameObject[] m_ladders_2m;
    private GameObject[] m_ladders_4m;
    private GameObject[] m_ladders_Bottom;
    private GameObject[] m_ladders_Top;

    /// <summary>
    /// Round-robin cursors, one per LG_TileShapeType value, created on the first non-random tile
    /// request. I2 and L2 both draw from the 2x1 array, but each keeps its own cursor.
    /// </summary>
    private int[] m_geomorphPickerIndex;
    /// <summary>
    /// Built only by PopulateFullResourceArrays, so GetCustomGeomorph must not run before that call
    /// or this is still null.
    /// </summary>
    private Dictionary<string, GameObject> m_allCustomGeomorphsPerPath = null;

    /// <summary>
    /// Set once by the constructor; Complex is derived from it there and is not kept in step if
    /// either is reassigned later.
    /// </summary>
    public ExtendedSubComplex SubComplex { get; set; }
    public Expedition.Complex Complex { get; set; }
    /// <summary>
    /// Chooses how GetGeomorphTileFromArray picks a tile: a seeded random draw when true, the
    /// per-shape round-robin cursor when false.
    /// </summary>
    public bool RandomizeGeomorphOrder { get; set; }
    public LevelGenConfig LevelGenConfig { get; set; }

    /// <summary>
    /// Input side of the definition: entries added here are only turned into prefabs when a
    /// populate method runs, so additions made afterwards have no effect until it runs again.
    /// </summary>
    public List<ResourceData> GeomorphTiles_1x1 { get; set; }
    public List<ResourceData> GeomorphTiles_2x1 { get; set; }
    public List<ResourceData> GeomorphTiles_2x2 { get; set; }

    public List<ResourceData> SmallWeakGates { get; set; }
    public List<ResourceData> SmallSecurityGates { get; set; }
    public List<ResourceData> SmallApexGates { get; set; }
    public List<ResourceData> SmallBulkheadGates { get; set; }
    public List<ResourceData> SmallWallCaps { get; set; }
    public List<ResourceData> SmallDestroyedCaps { get; set; }
    public List<ResourceData> SmallWallAndDestroyedCaps { get; set; }

    public List<ResourceData> MediumWeakGates { get; set; }
    public List<ResourceData> MediumSecurityGates { get; set; }
    public List<ResourceData> MediumApexGates { get; set; }
    public List<ResourceData> MediumBulkheadGates { get; set; }
    public List<ResourceData> MediumWallCaps { get; set; }
    public List<ResourceData> MediumDestroyedCaps { get; set; }
    public List<ResourceData> MediumWallAndDestroyedCaps { get; set; }

    public List<ResourceData> LargeWeakGates { get; set; }
    public List<ResourceData> LargeSecurityGates { get; set; }
    public List<ResourceData> LargeApexGates { get; set; }
    public List<ResourceData> LargeBulkheadGates { get; set; }
    public List<ResourceData> LargeWallCaps { get; set; }
    public List<ResourceData> LargeDestroyedCaps { get; set; }
    public List<ResourceData> LargeWallAndDestroyedCaps { get; set; }

    public List<ResourceData> StraightPlugsNoGates { get; set; }
    public List<ResourceData> StraightPlugsWithGates { get; set; }
    public List<ResourceData> SingleDropPlugsNoGates { get; set; }
    public List<ResourceData> SingleDropPlugsWithGates { get; set; }
    public List<ResourceData> DoubleDropPlugsNoGates { get; set; }
    public List<ResourceData> DoubleDropPlugsWithGates { get; set; }
    public List<ResourceData> PlugCaps { get; set; }

    public List<ResourceData> ElevatorShafts_1x1 { get; set; }

    public List<ResourceData> CustomGeomorphs_Exit_1x1 { get; set; }
    public List<ResourceData> CustomGeomorphs_Objective_1x1 { get; set; }
    public List<ResourceData> CustomGeomorphs_Challenge_1x1 { get; set; }

    public List<ResourceData> Ladders_4m { get; set; }
    public List<ResourceData> Ladders_2m { get; set; }
    public List<ResourceData> Ladders_1m { get; set; }
    public List<ResourceData> Ladders_05m { get; set; }
    public List<ResourceData> Ladders_Bottom { get; set; }
    public List<ResourceData> Ladders_Top { get; set; }


    /// <summary>
    /// Every input list starts empty and every prefab array stays null. A plug-transition
    /// sub-complex gets Complex.None here, because GetComplexFromSubComplex has no case for it.
    /// </summary>
    public SubComplexDefinition(ExtendedSubComplex subComplex)
    {
        Complex = GetComplexFromSubComplex(subComplex);
        SubComplex = subComplex;

        GeomorphTiles_1x1 = new();
        GeomorphTiles_2x1 = new();
        GeomorphTiles_2x2 = new();

        SmallWeakGates = new();
        SmallSecurityGates = new();
        SmallApexGates = new();
        SmallBulkheadGates = new();
        SmallWallCaps = new();
        SmallDestroyedCaps = new();
        SmallWallAndDestroyedCaps = new();

        MediumWeakGates = new();
        MediumSecurityGates = new();
        MediumApexGates = new();
        MediumBulkheadGates = new();
        MediumWallCaps = new();
        MediumDestroyedCaps = new();
        MediumWallAndDestroyedCaps = new();

        LargeWeakGates = new();
        LargeSecurityGates = new();
        LargeApexGates = new();
        LargeBulkheadGates = new();
        LargeWallCaps = new();
        LargeDestroyedCaps = new();
        LargeWallAndDestroyedCaps = new();

        StraightPlugsNoGates = new();
        StraightPlugsWithGates = new();
        SingleDropPlugsNoGates = new();
        SingleDropPlugsWithGates = new();
        DoubleDropPlugsNoGates = new();
        DoubleDropPlugsWithGates = new();
        PlugCaps = new();

        ElevatorShafts_1x1 = new();

        CustomGeomorphs_Exit_1x1 = new();
        CustomGeomorphs_Objective_1x1 = new();
        CustomGeomorphs_Challenge_1x1 = new();

        Ladders_4m = new();
        Ladders_2m = new();
        Ladders_1m = new();
        Ladders_05m = new();
        Ladders_Bottom = new();
        Ladders_Top = new();
    }

    /// <summary>
    /// Light load that makes GetElevatorTile usable. All other arrays remain null, so their getters
    /// log an error and return null until PopulateFullResourceArrays runs.
    /// </summary>
    public void PopulateInitialResourceArrays()
    {
        LoadFromAssetShards(ref m_elevatorShafts_1x1, ElevatorShafts_1x1);
    }
    /// <summary>
    /// Replaces every array, including the elevator shafts loaded by PopulateInitialResourceArrays.
    /// The geomorph cursors are not reset, which is why GetGeomorphTileFromArray bounds-checks the
    /// index.
    /// </summary>
    public void PopulateFullResourceArrays()
    {
        LoadFromAssetShards(ref m_geomorphTiles_1x1, GeomorphTiles_1x1);
        LoadFromAssetShards(ref m_geomorphTiles_2x1, GeomorphTiles_2x1);
        LoadFromAssetShards(ref m_geomorphTiles_2x2, GeomorphTiles_2x2);

        LoadFromAssetShards(ref m_smallWeakGates, SmallWeakGates);
        LoadFromAssetShards(ref m_smallSecurityGates, SmallSecurityGates);
        LoadFromAssetShards(ref m_smallApexGates, SmallApexGates);
        LoadFromAssetShards(ref m_smallBulkheadGates, SmallBulkheadGates);
        LoadFromAssetShards(ref m_smallWallCaps, SmallWallCaps);
        LoadFromAssetShards(ref m_smallDestroyedCaps, SmallDestroyedCaps);
        LoadFromAssetShards(ref m_smallWallAndDestroyedCaps, SmallWallAndDestroyedCaps);

        LoadFromAssetShards(ref m_mediumWeakGates, MediumWeakGates);
        LoadFromAssetShards(ref m_mediumSecurityGates, MediumSecurityGates);
        LoadFromAssetShards(ref m_mediumApexGates, MediumApexGates);
        LoadFromAssetShards(ref m_mediumBulkheadGates, MediumBulkheadGates);
        LoadFromAssetShards(ref m_mediumWallCaps, MediumWallCaps);
        LoadFromAssetShards(ref m_mediumDestroyedCaps, MediumDestroyedCaps);
        LoadFromAssetShards(ref m_mediumWallAndDestroyedCaps, MediumWallAndDestroyedCaps);

        LoadFromAssetShards(ref m_largeWeakGates, LargeWeakGates);
        LoadFromAssetShards(ref m_largeSecurityGates, LargeSecurityGates);
        LoadFromAssetShards(ref m_largeApexGates, LargeApexGates);
        LoadFromAssetShards(ref m_largeBulkheadGates, LargeBulkheadGates);
        LoadFromAssetShards(ref m_largeWallCaps, LargeWallCaps);
        LoadFromAssetShards(ref m_largeDestroyedCaps, LargeDestroyedCaps);
        LoadFromAssetShards(ref m_largeWallAndDestroyedCaps, LargeWallAndDestroyedCaps);

        LoadFromAssetShards(ref m_straightPlugsNoGates, StraightPlugsNoGates);
        LoadFromAssetShards(ref m_straightPlugsWithGates, StraightPlugsWithGates);
        LoadFromAssetShards(ref m_singleDropPlugsNoGates, SingleDropPlugsNoGates);
        LoadFromAssetShards(ref m_singleDropPlugsWithGates, SingleDropPlugsWithGates);
        LoadFromAssetShards(ref m_doubleDropPlugsNoGates, DoubleDropPlugsNoGates);
        LoadFromAssetShards(ref m_doubleDropPlugsWithGates, DoubleDropPlugsWithGates);
        LoadFromAssetShards(ref m_plugCaps, PlugCaps);

        LoadFromAssetShards(ref m_elevatorShafts_1x1, ElevatorShafts_1x1);

        LoadFromAssetShards(ref m_ladders_05m, Ladders_05m);
        LoadFromAssetShards(ref m_ladders_1m, Ladders_1m);
        LoadFromAssetShards(ref m_ladders_2m, Ladders_2m);
        LoadFromAssetShards(ref m_ladders_4m, Ladders_4m);
        LoadFromAssetShards(ref m_ladders_Top, Ladders_Top);
        LoadFromAssetShards(ref m_ladders_Bottom, Ladders_Bottom);

        // These overloads also return each entry's prefab path at the matching index, which the
        // dictionary below needs to key the prefabs.
        LoadFromAssetShards(ref m_customGeomorphs_Exit_1x1, CustomGeomorphs_Exit_1x1, out List<string> pathsExit);
        LoadFromAssetShards(ref m_customGeomorphs_Objective_1x1, CustomGeomorphs_Objective_1x1, out List<string> pathsObjective);
        LoadFromAssetShards(ref m_customGeomorphs_Challenge_1x1, CustomGeomorphs_Challenge_1x1, out List<string> pathsChallenge);

        // A fresh dictionary is made on each call. Because Exit, Objective and Challenge are added
        // in that order, a path present in several groups resolves to its Exit prefab.
        m_allCustomGeomorphsPerPath = new();
        PopulateCustomGeomorphDict(ref m_allCustomGeomorphsPerPath, m_customGeomorphs_Exit_1x1, pathsExit);
        PopulateCustomGeomorphDict(ref m_allCustomGeomorphsPerPath, m_customGeomorphs_Objective_1x1, pathsObjective);
        PopulateCustomGeomorphDict(ref m_allCustomGeomorphsPerPath, m_customGeomorphs_Challenge_1x1, pathsChallenge);

        Debug.Log("DsojDSJDOSQJDOSJD: " + SubComplex.ToString());
    }
    /// <summary>
    /// Relies on paths[i] describing resources[i], which holds because LoadFromAssetShards fills
    /// both in the same loop. On a duplicate path the first prefab added is kept and later ones are
    /// ignored.
    /// </summary>
    private void PopulateCustomGeomorphDict(ref Dictionary<string, GameObject> resourcesPerPath, GameObject[] resources, List<string> paths)
    {
        for (int i = 0; i < resources.Length; i++)
        {
            if (!resourcesPerPath.ContainsKey(paths[i]))
                resourcesPerPath.Add(paths[i], resources[i]);
        }
    }

    /// <summary>
    /// I2 and L2 shapes use 2x1 tiles, T uses 2x2, and every other shape falls back to the 1x1
    /// tiles.
    /// </summary>
    public GameObject GetGeomorphTile(LG_TileShapeType shapeType)
    {
        switch (shapeType)
        {
            case LG_TileShapeType.I2:
                return GetGeomorphTileFromArray(shapeType, m_geomorphTiles_2x1);
            case LG_TileShapeType.L2:
                return GetGeomorphTileFromArray(shapeType, m_geomorphTiles_2x1);
            case LG_TileShapeType.T:
                return GetGeomorphTileFromArray(shapeType, m_geomorphTiles_2x2);
            default:
                return GetGeomorphTileFromArray(shapeType, m_geomorphTiles_1x1);
        }
    }
    /// <summary>
    /// A null array means nothing was loaded and is logged. An empty array returns null without a
    /// log, unlike GetRandomPrefab.
    /// </summary>
    private GameObject GetGeomorphTileFromArray(LG_TileShapeType shapeType, GameObject[] resourceArray)
    {
        if (resourceArray == null)
        {
            Debug.LogError("GetGeomorphTileFromArray : ERROR : resourceArray is null! : No tile data loaded? " + shapeType + " subcomplex: " + SubComplex);
            return null;
        }

        if (resourceArray.Length == 0)
            return null;

        if (m_geomorphPickerIndex == null)
        {
            // Sized by the number of enum values so any shape cast to int can index it directly.
            m_geomorphPickerIndex = new int[EnumUtil.GetValueLength<LG_TileShapeType>()];
        }

        int index;
        if (RandomizeGeomorphOrder)
        {
            // The label string names this draw; the index is taken from the build's random source
            // within 0 to the array length.
            index = Builder.BuildSeedRandom.Range(0, resourceArray.Length, "ComplexResource.RandomizeGeomorphOrder");
        }
        else
        {
            // Round robin: with 3 tiles the cursor yields 0, 1, 2 and then wraps back to 0,
            // advancing after the current index has been read.
            index = m_geomorphPickerIndex[(int)shapeType];

            if (m_geomorphPickerIndex[(int)shapeType] < resourceArray.Length - 1)
                m_geomorphPickerIndex[(int)shapeType]++;
            else
                m_geomorphPickerIndex[(int)shapeType] = 0;
        }

        // The cursor can exceed a reloaded, shorter array. For example, a cursor at 4 over a new
        // array of length 2 logs this error and returns null; the wrap above has already reset the
        // cursor to 0, so the next call returns tile 0.
        if (index < resourceArray.Length)
            return resourceArray[index];
        else
        {
            Debug.LogError("ERROR Trying to get geomorph index " + index + " from resourceArray with len: " + resourceArray.Length + " Subcomplex: " + SubComplex);
            return null;
        }
    }

    /// <summary>
    /// Reads the array that both populate methods fill, so this works after the initial load alone.
    /// </summary>
    public GameObject GetElevatorTile()
    {
        return GetRandomPrefab(m_elevatorShafts_1x1);
    }

    /// <summary>
    /// The key must match the ResourceData.Prefab string exactly as it was listed in one of the
    /// three custom-geomorph lists.
    /// </summary>
    public GameObject GetCustomGeomorph(string customGeoPath)
    {
        if (m_allCustomGeomorphsPerPath.TryGetValue(customGeoPath, out GameObject go))
            return go;
        else
        {
            Debug.LogError("ComplexResourceSetDataBlock.GetCustomGeomorph, could NOT find any loaded custom geomorph for path " + customGeoPath + "! Check the complex resource data block and make sure it is in there!");
            return null;
        }
    }

    /// <summary>
    /// Public single-array pick. It logs and returns null for a null array (not loaded) or an empty
    /// one, otherwise returns a uniformly drawn element.
    /// </summary>
    public GameObject GetRandomPrefab(GameObject[] resourceArray)
    {
        if (resourceArray == null)
        {
            Debug.LogError("Resource array is null");
            return null;
        }
        if (resourceArray.Length == 0)
        {
            Debug.LogError("Resource array is empty! (subcomplex: " + SubComplex.ToString() + ")");
            return null;
        }

        int random = Builder.BuildSeedRandom.Range(0, resourceArray.Length, "ComplexResource.GetRandomPrefab");

        return resourceArray[random];
    }
    /// <summary>
    /// Treats both arrays as one pool so each prefab has equal weight. With len1 = 2 and len2 = 3,
    /// a draw in 0..4 maps 0 and 1 to the first array and 2 to 4 to the second array at indices 0
    /// to 2. Both arrays must already be loaded, because their Length is read without a null check.
    /// </summary>
    private GameObject GetRandomPrefab(GameObject[] resourceArray1, GameObject[] resourceArray2)
    {
        int len1 = resourceArray1.Length;
        int len2 = resourceArray2.Length;

        if (len1 + len2 == 0)
        {
            Debug.LogError("ComplexResourceSetDataBlock.GetRandomPrefab, NO resources in any of the arrays!");
            return null;
        }
        else if (len1 + len2 > 0)
        {
            int random = Builder.BuildSeedRandom.Range(0, len1 + len2, "ComplexResource.GetRandomPrefab");

            if (random < len1)
                return resourceArray1[random];
            else
                return resourceArray2[random - len1];
        }
        else
        {
            Debug.LogError("ComplexResourceSetDataBlock.GetRandomPrefab, NO resources in any of the arrays! len1: " + len1 + " len2: " + len2);
            return null;
        }
    }

    /// <summary>
    /// Gate size picks the array; any LG_GateType other than Small, Medium or Large returns null
    /// without logging. The six gate and cap getters below follow the same pattern.
    /// </summary>
    public GameObject GetGateWallCap(LG_GateType type)
    {
        switch (type)
        {
            case LG_GateType.Small:
                return GetRandomPrefab(m_smallWallCaps);
            case LG_GateType.Medium:
                return GetRandomPrefab(m_mediumWallCaps);
            case LG_GateType.Large:
                return GetRandomPrefab(m_largeWallCaps);

            default:
                return null;
        }
    }
    public GameObject GetGateDestroyedCap(LG_GateType type)
    {
        switch (type)
        {
            case LG_GateType.Small:
                return GetRandomPrefab(m_smallDestroyedCaps);
            case LG_GateType.Medium:
                return GetRandomPrefab(m_mediumDestroyedCaps);
            case LG_GateType.Large:
                return GetRandomPrefab(m_largeDestroyedCaps);

            default:
                return null;
        }
    }
    public GameObject GetGateWallAndDestroyedCap(LG_GateType type)
    {
        switch (type)
        {
            case LG_GateType.Small:
                return GetRandomPrefab(m_smallWallAndDestroyedCaps);
            case LG_GateType.Medium:
                return GetRandomPrefab(m_mediumWallAndDestroyedCaps);
            case LG_GateType.Large:
                return GetRandomPrefab(m_largeWallAndDestroyedCaps);

            default:
                return null;
        }
    }
    public GameObject GetWeakGate(LG_GateType type)
    {
        switch (type)
        {
            case LG_GateType.Small:
                return GetRandomPrefab(m_smallWeakGates);
            case LG_GateType.Medium:
                return GetRandomPrefab(m_mediumWeakGates);
            case LG_GateType.Large:
                return GetRandomPrefab(m_largeWeakGates);

            default:
                return null;
        }
    }
    public GameObject GetSecurityGate(LG_GateType type)
    {
        switch (type)
        {
            case LG_GateType.Small:
                return GetRandomPrefab(m_smallSecurityGates);
            case LG_GateType.Medium:
                return GetRandomPrefab(m_mediumSecurityGates);
            case LG_GateType.Large:
                return GetRandomPrefab(m_largeSecurityGates);

            default:
                return null;
        }
    }
    public GameObject GetApexGate(LG_GateType type)
    {
        switch (type)
        {
            case LG_GateType.Small:
                return GetRandomPrefab(m_smallApexGates);
            case LG_GateType.Medium:
                return GetRandomPrefab(m_mediumApexGates);
            case LG_GateType.Large:
                return GetRandomPrefab(m_largeApexGates);

            default:
                return null;
        }
    }
    public GameObject GetBulkheadGate(LG_GateType type)
    {
        switch (type)
        {
            case LG_GateType.Small:
                return GetRandomPrefab(m_smallBulkheadGates);
            case LG_GateType.Medium:
                return GetRandomPrefab(m_mediumBulkheadGates);
            case LG_GateType.Large:
                return GetRandomPrefab(m_largeBulkheadGates);

            default:
                return null;
        }
    }

    /// <summary>
    /// Without forceGate the gated and ungated plugs are pooled, so a gated plug comes out with
    /// probability gated / (gated + ungated). For example, 1 gated and 3 ungated gives 25%. The two
    /// drop variants below work the same way.
    /// </summary>
    public GameObject GetPlugStraight(bool forceGate)
    {
        if (forceGate)
            return GetRandomPrefab(m_straightPlugsWithGates);
        else
            return GetRandomPrefab(m_straightPlugsWithGates, m_straightPlugsNoGates);
    }
    public GameObject GetPlugSingleDrop(bool forceGate)
    {
        if (forceGate)
            return GetRandomPrefab(m_singleDropPlugsWithGates);
        else
            return GetRandomPrefab(m_singleDropPlugsWithGates, m_singleDropPlugsNoGates);
    }
    public GameObject GetPlugDoubleDrop(bool forceGate)
    {
        if (forceGate)
            return GetRandomPrefab(m_doubleDropPlugsWithGates);
        else
            return GetRandomPrefab(m_doubleDropPlugsWithGates, m_doubleDropPlugsNoGates);
    }

    /// <summary>
    /// Plug caps have no size or gate variants and come from one array.
    /// </summary>
    public GameObject GetPlugCap()
    {
        return GetRandomPrefab(m_plugCaps);
    }
    /// <summary>
    /// Each ladder piece type maps to its own array; an unlisted piece type returns null without
    /// logging.
    /// </summary>
    public GameObject GetLadderPiece(ComplexResourceSetDataBlock.LG_LadderPieceType ladderPieceType)
    {
        switch (ladderPieceType)
        {
            case ComplexResourceSetDataBlock.LG_LadderPieceType._05m:
                return GetRandomPrefab(m_ladders_05m);
            case ComplexResourceSetDataBlock.LG_LadderPieceType._1m:
                return GetRandomPrefab(m_ladders_1m);
            case ComplexResourceSetDataBlock.LG_LadderPieceType._2m:
                return GetRandomPrefab(m_ladders_2m);
            case ComplexResourceSetDataBlock.LG_LadderPieceType._4m:
                return GetRandomPrefab(m_ladders_4m);
            case ComplexResourceSetDataBlock.LG_LadderPieceType.Bottom:
                return GetRandomPrefab(m_ladders_Bottom);
            case ComplexResourceSetDataBlock.LG_LadderPieceType.Top:
                return GetRandomPrefab(m_ladders_Top);

            default:
                return null;
        }
    }

    /// <summary>
    /// Same load, with the per-entry paths discarded for arrays that are not looked up by path.
    /// </summary>
    private void LoadFromAssetShards(ref GameObject[] resourceArray, List<ResourceData> prefabs)
    {
        LoadFromAssetShards(ref resourceArray, prefabs, out _);
    }
    /// <summary>
    /// The array is reallocated at the list's length, so index i always matches list entry i. A
    /// path is recorded for every entry whatever the load returned, which keeps paths aligned with
    /// the array.
    /// </summary>
    private void LoadFromAssetShards(ref GameObject[] resourceArray, List<ResourceData> prefabs, out List<string> paths)
    {
        resourceArray = new GameObject[prefabs.Count];
        paths = new();

        for (int i = 0; i < prefabs.Count; i++)
        {
            ResourceData resource = prefabs[i];
            resourceArray[i] = AssetShards.AssetShardManager.GetLoadedAsset<GameObject>(resource.Prefab, false);
            paths.Add(resource.Prefab);
        }
    }

    /// <summary>
    /// Maps a complex to the sub-complexes it contains. ALL also includes the six plug-transition
    /// sub-complexes, and any unlisted complex gets an empty array.
    /// </summary>
    public static ExtendedSubComplex[] GetSubComplexesFromComplex(Expedition.Complex complex)
    {
        switch (complex)
        {
            case Expedition.Complex.Mining:
                return new ExtendedSubComplex[]
                {
                    ExtendedSubComplex.DigSite,
                    ExtendedSubComplex.Mining_Reactor,
                    ExtendedSubComplex.Refinery,
                    ExtendedSubComplex.Storage
                };
            case Expedition.Complex.Service:
                Debug.Log("bruh");
                return new ExtendedSubComplex[]
                {
                    ExtendedSubComplex.Floodways,
                };
            case Expedition.Complex.Tech:
                return new ExtendedSubComplex[]
                {
                    ExtendedSubComplex.DataCenter,
                    ExtendedSubComplex.Lab,
                    ExtendedSubComplex.Tech_Reactor
                };
            case Expedition.Complex.ALL:
                return new ExtendedSubComplex[]
                {
                    ExtendedSubComplex.DigSite,
                    ExtendedSubComplex.Mining_Reactor,
                    ExtendedSubComplex.Refinery,
                    ExtendedSubComplex.Storage,
                    
                    ExtendedSubComplex.Floodways,

                    ExtendedSubComplex.DataCenter,
                    ExtendedSubComplex.Lab,
                    ExtendedSubComplex.Tech_Reactor,


                    ExtendedSubComplex.PlugTransition_MiningService,
                    ExtendedSubComplex.PlugTransition_MiningTech,
                    ExtendedSubComplex.PlugTransition_ServiceMining,
                    ExtendedSubComplex.PlugTransition_ServiceTech,
                    ExtendedSubComplex.PlugTransition_TechService,
                    ExtendedSubComplex.PlugTransition_TechMining,
                };
            default:
                return new ExtendedSubComplex[0];
        }
    }
    /// <summary>
    /// Partial inverse of GetSubComplexesFromComplex: plug-transition sub-complexes and any other
    /// unlisted value map to Complex.None.
    /// </summary>
    public static Expedition.Complex GetComplexFromSubComplex(ExtendedSubComplex subComplex)
    {
        switch (subComplex)
        {
            case ExtendedSubComplex.All:
                return Expedition.Complex.ALL;
            case ExtendedSubComplex.DataCenter:
                return Expedition.Complex.Tech;
            case ExtendedSubComplex.DigSite:
                return Expedition.Complex.Mining;
            case ExtendedSubComplex.Floodways:
                return Expedition.Complex.Service;
            case ExtendedSubComplex.Lab:
                return Expedition.Complex.Tech;
            case ExtendedSubComplex.Mining_Reactor:
                return Expedition.Complex.Mining;
            case ExtendedSubComplex.Refinery:
                return Expedition.Complex.Mining;
            case ExtendedSubComplex.Storage:
                return Expedition.Complex.Mining;
            case ExtendedSubComplex.Tech_Reactor:
                return Expedition.Complex.Tech;
            default:
                return Expedition.Complex.None;
        }
    }

    /// <summary>
    /// Entries count as duplicates when their Prefab strings are equal, regardless of their other
    /// fields. The list is scanned linearly and is left unchanged when a duplicate is found.
    /// </summary>
    public static bool TryAdd(List<ResourceData> list, ResourceData data)
    {
        for (int a = 0; a < list.Count; a++)
        {
            ResourceData listEntry = list[a];
            if (listEntry.Prefab == data.Prefab)
                return false;
        }
        list.Add(data);
        return true;
    }
    /// <summary>
    /// Because each accepted entry joins the list at once, duplicates inside dataList itself are
    /// also dropped, keeping the first occurrence.
    /// </summary>
    public static void TryAddAll(List<ResourceData> list, List<ResourceData> dataList)
    {
        for (int a = 0; a < dataList.Count; a++)
        {
            TryAdd(list, dataList[a]);
        }
    }

    /// <summary>
    /// Copies matching entries from the game's IL2CPP list into a managed list. A null source logs
    /// a warning and yields an empty list, and null entries are skipped.
    /// </summary>
    public static List<ResourceData> ExtractData(Il2CppSystem.Collections.Generic.List<ResourceData> original, ExtendedSubComplex subComplex)
    {
        List<ResourceData> extracted = new List<ResourceData>();
        if (original is null)
        {
            Debug.LogWarning("Notice: Original data to extract is null... (For subcomplex: " + subComplex.ToString() + ")");
            return extracted;
        }

        for (int a = 0; a < original.Count; a++)
        {
            ResourceData data = original[a];
            if (data is null)
                continue;
            // Requesting All takes every entry. Otherwise an entry qualifies when its SubComplex
            // equals the requested one or is tagged All; for example, a Lab request keeps Lab and
            // All entries and drops Refinery ones. The enum casts rely on ExtendedSubComplex
            // sharing its numeric values with Expedition.SubComplex.
            if (subComplex == ExtendedSubComplex.All || (data.SubComplex == (Expedition.SubComplex)subComplex || data.SubComplex == (Expedition.SubComplex)ExtendedSubComplex.All))
            {
                extracted.Add(data);
            }
        }

        return extracted;
    }
}
