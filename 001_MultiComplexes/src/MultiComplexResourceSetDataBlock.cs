/*
 * Merges one or more ComplexResourceSetDataBlocks into SubComplexDefinition sets, one per
 * sub-complex, and hands out prefabs from them. Each added block is mapped from its bundle name to
 * a complex, and that complex is split into sub-complexes. Every resource list is filtered per
 * sub-complex and appended both to that sub-complex's definition and to a shared All definition.
 * The Get methods find or create the definition for the requested sub-complex, All by default, and
 * delegate to it. A static cache keyed by persistentID lets TryGet hand out one instance per
 * Expedition_Start resource set, which the bundle-load patch repopulates after its chained loads
 * finish.
 */
using System;
using System.Collections.Generic;
using GameData;
using LevelGeneration;
using UnityEngine;

namespace MultiComplexes
{
    /// <summary>
    /// Each instance keeps the source blocks in the order they were added and the definitions in
    /// creation order. In the shown code, GetOrAddSubComplex is the only place that adds to the
    /// definitions.
    /// </summary>
    public class MultiComplexResourceSetDataBlock
    {
        /// <summary>
        /// params lets callers pass zero, one or several blocks, and each block is stored and
        /// merged in argument order. A null array leaves both lists empty. Null entries are stored
        /// in datablocks but skipped by AddComplexResourceSet. A block whose bundle name has no
        /// complex mapping makes GetComplexNameFromBundleName throw, and that exception leaves the
        /// constructor.
        /// </summary>
        public MultiComplexResourceSetDataBlock(params ComplexResourceSetDataBlock[] datablocks)
        {
            // Both lists are created before the null check, so even an instance built from a null
            // array has empty lists rather than null ones when its other methods run.
            this.datablocks = new List<ComplexResourceSetDataBlock>();
            this.definitions = new List<SubComplexDefinition>();
            if (datablocks == null)
                return;
            foreach (var datablock in datablocks)
            {
                this.datablocks.Add(datablock);
                AddComplexResourceSet(datablock);
            }
        }

        /// <summary>
        /// Blocks merged later append to the same lists rather than replacing them.
        /// RandomizeGeomorphOrder and LevelGenConfig, however, are overwritten, so for a
        /// sub-complex shared by two blocks the last block's settings win.
        /// </summary>
        public void AddComplexResourceSet(ComplexResourceSetDataBlock data)
        {
            // A null block is ignored and leaves the definitions unchanged.
            if (data == null)
                return;

            // Example: a block with BundleName COMPLEX_SERVICE resolves to Expedition_Start. Each
            // sub-complex of that complex then receives its filtered share of the block's lists.
            var complex = GetComplexNameFromBundleName(data.BundleName);
            var subcomplexes = SubComplexDefinition.GetSubComplexesFromComplex(complex);
            foreach (var subComplex in subcomplexes)
            {
                Debug.Log("SubComplex: " + subComplex);
                // Fetched per sub-complex, so a sub-complex seen for the first time is created,
                // with its arrays populated, before any data is added to it.
                var definition = GetOrAddSubComplex(subComplex);
                // The All definition collects the same filtered entries from every sub-complex and
                // every merged block. It is what the getters use when no sub-complex is named.
                var definitionAll = GetOrAddSubComplex(ExtendedSubComplex.All);
                definition.RandomizeGeomorphOrder = data.RandomizeGeomorphOrder;
                definition.LevelGenConfig = data.LevelGenConfig;
                // Each resource list goes through the same two steps: ExtractData picks the
                // entries belonging to this sub-complex, and TryAddAll appends them to the
                // definition's matching list. A list that should reach both definitions has to
                // appear here and again in the All section below.
                SubComplexDefinition.TryAddAll(definition.GeomorphTiles_1x1,
                    SubComplexDefinition.ExtractData(data.GeomorphTiles_1x1, subComplex));
                SubComplexDefinition.TryAddAll(definition.GeomorphTiles_2x1,
                    SubComplexDefinition.ExtractData(data.GeomorphTiles_2x1, subComplex));
                SubComplexDefinition.TryAddAll(definition.GeomorphTiles_2x2,
                    SubComplexDefinition.ExtractData(data.GeomorphTiles_2x2, subComplex));
                SubComplexDefinition.TryAddAll(definition.SmallWeakGates,
                    SubComplexDefinition.ExtractData(data.SmallWeakGates, subComplex));
                SubComplexDefinition.TryAddAll(definition.SmallSecurityGates,
                    SubComplexDefinition.ExtractData(data.SmallSecurityGates, subComplex));
                SubComplexDefinition.TryAddAll(definition.SmallApexGates,
                    SubComplexDefinition.ExtractData(data.SmallApexGates, subComplex));
                SubComplexDefinition.TryAddAll(definition.SmallBulkheadGates,
                    SubComplexDefinition.ExtractData(data.SmallBulkheadGates, subComplex));
                SubComplexDefinition.TryAddAll(definition.SmallWallCaps,
                    SubComplexDefinition.ExtractData(data.SmallWallCaps, subComplex));
                SubComplexDefinition.TryAddAll(definition.SmallDestroyedCaps,
                    SubComplexDefinition.ExtractData(data.SmallDestroyedCaps, subComplex));
                SubComplexDefinition.TryAddAll(definition.SmallWallAndDestroyedCaps,
                    SubComplexDefinition.ExtractData(data.SmallWallAndDestroyedCaps, subComplex));
                SubComplexDefinition.TryAddAll(definition.MediumWeakGates,
                    SubComplexDefinition.ExtractData(data.MediumWeakGates, subComplex));
                SubComplexDefinition.TryAddAll(definition.MediumSecurityGates,
                    SubComplexDefinition.ExtractData(data.MediumSecurityGates, subComplex));
                SubComplexDefinition.TryAddAll(definition.MediumApexGates,
                    SubComplexDefinition.ExtractData(data.MediumApexGates, subComplex));
                SubComplexDefinition.TryAddAll(definition.MediumBulkheadGates,
                    SubComplexDefinition.ExtractData(data.MediumBulkheadGates, subComplex));
                SubComplexDefinition.TryAddAll(definition.MediumWallCaps,
                    SubComplexDefinition.ExtractData(data.MediumWallCaps, subComplex));
                SubComplexDefinition.TryAddAll(definition.MediumDestroyedCaps,
                    SubComplexDefinition.ExtractData(data.MediumDestroyedCaps, subComplex));
                SubComplexDefinition.TryAddAll(definition.MediumWallAndDestroyedCaps,
                    SubComplexDefinition.ExtractData(data.MediumWallAndDestroyedCaps, subComplex));
                SubComplexDefinition.TryAddAll(definition.LargeWeakGates,
                    SubComplexDefinition.ExtractData(data.LargeWeakGates, subComplex));
                SubComplexDefinition.TryAddAll(definition.LargeSecurityGates,
                    SubComplexDefinition.ExtractData(data.LargeSecurityGates, subComplex));
                SubComplexDefinition.TryAddAll(definition.LargeApexGates,
                    SubComplexDefinition.ExtractData(data.LargeApexGates, subComplex));
                SubComplexDefinition.TryAddAll(definition.LargeBulkheadGates,
                    SubComplexDefinition.ExtractData(data.LargeBulkheadGates, subComplex));
                SubComplexDefinition.TryAddAll(definition.LargeWallCaps,
                    SubComplexDefinition.ExtractData(data.LargeWallCaps, subComplex));
                SubComplexDefinition.TryAddAll(definition.LargeDestroyedCaps,
                    SubComplexDefinition.ExtractData(data.LargeDestroyedCaps, subComplex));
                SubComplexDefinition.TryAddAll(definition.LargeWallAndDestroyedCaps,
                    SubComplexDefinition.ExtractData(data.LargeWallAndDestroyedCaps, subComplex));
                SubComplexDefinition.TryAddAll(definition.StraightPlugsNoGates,
                    SubComplexDefinition.ExtractData(data.StraightPlugsNoGates, subComplex));
                SubComplexDefinition.TryAddAll(definition.StraightPlugsWithGates,
                    SubComplexDefinition.ExtractData(data.StraightPlugsWithGates, subComplex));
                SubComplexDefinition.TryAddAll(definition.SingleDropPlugsNoGates,
                    SubComplexDefinition.ExtractData(data.SingleDropPlugsNoGates, subComplex));
                SubComplexDefinition.TryAddAll(definition.SingleDropPlugsWithGates,
                    SubComplexDefinition.ExtractData(data.SingleDropPlugsWithGates, subComplex));
                SubComplexDefinition.TryAddAll(definition.DoubleDropPlugsNoGates,
                    SubComplexDefinition.ExtractData(data.DoubleDropPlugsNoGates, subComplex));
                SubComplexDefinition.TryAddAll(definition.DoubleDropPlugsWithGates,
                    SubComplexDefinition.ExtractData(data.DoubleDropPlugsWithGates, subComplex));
                SubComplexDefinition.TryAddAll(definition.PlugCaps,
                    SubComplexDefinition.ExtractData(data.PlugCaps, subComplex));
                SubComplexDefinition.TryAddAll(definition.ElevatorShafts_1x1,
                    SubComplexDefinition.ExtractData(data.ElevatorShafts_1x1, subComplex));
                SubComplexDefinition.TryAddAll(definition.CustomGeomorphs_Exit_1x1,
                    SubComplexDefinition.ExtractData(data.CustomGeomorphs_Exit_1x1, subComplex));
                SubComplexDefinition.TryAddAll(definition.CustomGeomorphs_Objective_1x1,
                    SubComplexDefinition.ExtractData(data.CustomGeomorphs_Objective_1x1, subComplex));
                SubComplexDefinition.TryAddAll(definition.CustomGeomorphs_Challenge_1x1,
                    SubComplexDefinition.ExtractData(data.CustomGeomorphs_Challenge_1x1, subComplex));
                SubComplexDefinition.TryAddAll(definition.Ladders_4m,
                    SubComplexDefinition.ExtractData(data.Ladders_4m, subComplex));
                SubComplexDefinition.TryAddAll(definition.Ladders_2m,
                    SubComplexDefinition.ExtractData(data.Ladders_2m, subComplex));
                SubComplexDefinition.TryAddAll(definition.Ladders_1m,
                    SubComplexDefinition.ExtractData(data.Ladders_1m, subComplex));
                SubComplexDefinition.TryAddAll(definition.Ladders_05m,
                    SubComplexDefinition.ExtractData(data.Ladders_05m, subComplex));
                SubComplexDefinition.TryAddAll(definition.Ladders_Bottom,
                    SubComplexDefinition.ExtractData(data.Ladders_Bottom, subComplex));
                SubComplexDefinition.TryAddAll(definition.Ladders_Top,
                    SubComplexDefinition.ExtractData(data.Ladders_Top, subComplex));
                // ALL
                SubComplexDefinition.TryAddAll(definitionAll.GeomorphTiles_1x1,
                    SubComplexDefinition.ExtractData(data.GeomorphTiles_1x1, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.GeomorphTiles_2x1,
                    SubComplexDefinition.ExtractData(data.GeomorphTiles_2x1, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.GeomorphTiles_2x2,
                    SubComplexDefinition.ExtractData(data.GeomorphTiles_2x2, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.SmallWeakGates,
                    SubComplexDefinition.ExtractData(data.SmallWeakGates, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.SmallSecurityGates,
                    SubComplexDefinition.ExtractData(data.SmallSecurityGates, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.SmallApexGates,
                    SubComplexDefinition.ExtractData(data.SmallApexGates, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.SmallBulkheadGates,
                    SubComplexDefinition.ExtractData(data.SmallBulkheadGates, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.SmallWallCaps,
                    SubComplexDefinition.ExtractData(data.SmallWallCaps, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.SmallDestroyedCaps,
                    SubComplexDefinition.ExtractData(data.SmallDestroyedCaps, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.SmallWallAndDestroyedCaps,
                    SubComplexDefinition.ExtractData(data.SmallWallAndDestroyedCaps, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.MediumWeakGates,
                    SubComplexDefinition.ExtractData(data.MediumWeakGates, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.MediumSecurityGates,
                    SubComplexDefinition.ExtractData(data.MediumSecurityGates, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.MediumApexGates,
                    SubComplexDefinition.ExtractData(data.MediumApexGates, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.MediumBulkheadGates,
                    SubComplexDefinition.ExtractData(data.MediumBulkheadGates, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.MediumWallCaps,
                    SubComplexDefinition.ExtractData(data.MediumWallCaps, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.MediumDestroyedCaps,
                    SubComplexDefinition.ExtractData(data.MediumDestroyedCaps, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.MediumWallAndDestroyedCaps,
                    SubComplexDefinition.ExtractData(data.MediumWallAndDestroyedCaps, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.LargeWeakGates,
                    SubComplexDefinition.ExtractData(data.LargeWeakGates, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.LargeSecurityGates,
                    SubComplexDefinition.ExtractData(data.LargeSecurityGates, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.LargeApexGates,
                    SubComplexDefinition.ExtractData(data.LargeApexGates, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.LargeBulkheadGates,
                    SubComplexDefinition.ExtractData(data.LargeBulkheadGates, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.LargeWallCaps,
                    SubComplexDefinition.ExtractData(data.LargeWallCaps, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.LargeDestroyedCaps,
                    SubComplexDefinition.ExtractData(data.LargeDestroyedCaps, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.LargeWallAndDestroyedCaps,
                    SubComplexDefinition.ExtractData(data.LargeWallAndDestroyedCaps, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.StraightPlugsNoGates,
                    SubComplexDefinition.ExtractData(data.StraightPlugsNoGates, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.StraightPlugsWithGates,
                    SubComplexDefinition.ExtractData(data.StraightPlugsWithGates, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.SingleDropPlugsNoGates,
                    SubComplexDefinition.ExtractData(data.SingleDropPlugsNoGates, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.SingleDropPlugsWithGates,
                    SubComplexDefinition.ExtractData(data.SingleDropPlugsWithGates, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.DoubleDropPlugsNoGates,
                    SubComplexDefinition.ExtractData(data.DoubleDropPlugsNoGates, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.DoubleDropPlugsWithGates,
                    SubComplexDefinition.ExtractData(data.DoubleDropPlugsWithGates, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.PlugCaps,
                    SubComplexDefinition.ExtractData(data.PlugCaps, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.ElevatorShafts_1x1,
                    SubComplexDefinition.ExtractData(data.ElevatorShafts_1x1, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.CustomGeomorphs_Exit_1x1,
                    SubComplexDefinition.ExtractData(data.CustomGeomorphs_Exit_1x1, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.CustomGeomorphs_Objective_1x1,
                    SubComplexDefinition.ExtractData(data.CustomGeomorphs_Objective_1x1, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.CustomGeomorphs_Challenge_1x1,
                    SubComplexDefinition.ExtractData(data.CustomGeomorphs_Challenge_1x1, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.Ladders_4m,
                    SubComplexDefinition.ExtractData(data.Ladders_4m, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.Ladders_2m,
                    SubComplexDefinition.ExtractData(data.Ladders_2m, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.Ladders_1m,
                    SubComplexDefinition.ExtractData(data.Ladders_1m, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.Ladders_05m,
                    SubComplexDefinition.ExtractData(data.Ladders_05m, subComplex));
                SubComplexDefinition.TryAddAll(definitionAll.Ladders_Bottom,
                    SubComplexDefinition.ExtractData(data.Ladders_Bottom, subComplex));
                // After this last list, each sub-complex of the block has been merged twice: once
                // into its own definition and once into All.
                SubComplexDefinition.TryAddAll(definitionAll.Ladders_Top,
                    SubComplexDefinition.ExtractData(data.Ladders_Top, subComplex));
            }
        }

        /// <summary>
        /// Holds the source blocks in constructor argument order, null entries included.
        /// </summary>
        private List<ComplexResourceSetDataBlock> datablocks;
        /// <summary>
        /// Holds at most one definition per sub-complex value, because GetOrAddSubComplex returns
        /// an existing match before it adds a new one.
        /// </summary>
        private List<SubComplexDefinition> definitions;

        /// <summary>
        /// Searches the definitions linearly by SubComplex. On a miss, the new definition is added
        /// to the list and both populate passes run before it is returned, so callers get a
        /// populated definition either way. Example: two calls with the same value log Add and then
        /// Exists, and both return the same object.
        /// </summary>
        public SubComplexDefinition GetOrAddSubComplex(ExtendedSubComplex subComplex)
        {
            foreach (var d in this.definitions)
            {
                if (d.SubComplex == subComplex)
                {
                    Debug.Log("Exists: " + subComplex);
                    return d;
                }
            }

            Debug.Log("Add " + subComplex);
            var definition = new SubComplexDefinition(subComplex);
            this.definitions.Add(definition);
            definition.PopulateInitialResourceArrays();
            definition.PopulateFullResourceArrays();
            return definition;
        }

        /// <summary>
        /// Each getter defaults to the All definition. Asking for a sub-complex that no merged
        /// block supplied creates an empty definition for it, and what that definition returns is
        /// up to SubComplexDefinition.
        /// </summary>
        public GameObject GetCustomGeomorph(string customGeoPath,
            ExtendedSubComplex subcomplex = ExtendedSubComplex.All) =>
            GetOrAddSubComplex(subcomplex).GetCustomGeomorph(customGeoPath);

        public GameObject GetElevatorTile(ExtendedSubComplex subcomplex = ExtendedSubComplex.All) =>
            GetOrAddSubComplex(subcomplex).GetElevatorTile();

        public GameObject GetGeomorphTile(LG_TileShapeType shapeType,
            ExtendedSubComplex subcomplex = ExtendedSubComplex.All) =>
            GetOrAddSubComplex(subcomplex).GetGeomorphTile(shapeType);

        public GameObject GetGateWallCap(LG_GateType type, ExtendedSubComplex subcomplex = ExtendedSubComplex.All) =>
            GetOrAddSubComplex(subcomplex).GetGateWallCap(type);

        public GameObject GetGateDestroyedCap(LG_GateType type,
            ExtendedSubComplex subcomplex = ExtendedSubComplex.All) =>
            GetOrAddSubComplex(subcomplex).GetGateDestroyedCap(type);

        public GameObject GetGateWallAndDestroyedCap(LG_GateType type,
            ExtendedSubComplex subcomplex = ExtendedSubComplex.All) =>
            GetOrAddSubComplex(subcomplex).GetGateWallAndDestroyedCap(type);

        public GameObject GetWeakGate(LG_GateType type, ExtendedSubComplex subcomplex = ExtendedSubComplex.All) =>
            GetOrAddSubComplex(subcomplex).GetWeakGate(type);

        public GameObject GetSecurityGate(LG_GateType type, ExtendedSubComplex subcomplex = ExtendedSubComplex.All) =>
            GetOrAddSubComplex(subcomplex).GetSecurityGate(type);

        public GameObject GetApexGate(LG_GateType type, ExtendedSubComplex subcomplex = ExtendedSubComplex.All) =>
            GetOrAddSubComplex(subcomplex).GetApexGate(type);

        public GameObject GetBulkheadGate(LG_GateType type, ExtendedSubComplex subcomplex = ExtendedSubComplex.All) =>
            GetOrAddSubComplex(subcomplex).GetBulkheadGate(type);

        public GameObject GetPlugStraight(bool forceGate, ExtendedSubComplex subcomplex = ExtendedSubComplex.All) => GetOrAddSubComplex(subcomplex).GetPlugStraight(forceGate);
        public GameObject GetPlugSingleDrop(bool forceGate, ExtendedSubComplex subcomplex = ExtendedSubComplex.All) => GetOrAddSubComplex(subcomplex).GetPlugSingleDrop(forceGate);
        public GameObject GetPlugDoubleDrop(bool forceGate, ExtendedSubComplex subcomplex = ExtendedSubComplex.All) => GetOrAddSubComplex(subcomplex).GetPlugDoubleDrop(forceGate);
        /// <summary>
        /// Unlike the other getters, this one has no default, so callers must name the sub-complex.
        /// </summary>
        public GameObject GetPlugCap(ExtendedSubComplex subcomplex) => GetOrAddSubComplex(subcomplex).GetPlugCap();

        public GameObject GetLadderPiece(ComplexResourceSetDataBlock.LG_LadderPieceType ladderPieceType,
            ExtendedSubComplex subComplex = ExtendedSubComplex.All) =>
            GetOrAddSubComplex(subComplex).GetLadderPiece(ladderPieceType);

        /// <summary>
        /// Runs only over definitions that already exist. An instance with no definitions does
        /// nothing here.
        /// </summary>
        public void PopulateInitialResourceArrays()
        {
            foreach (var definition in this.definitions)
            {
                definition.PopulateInitialResourceArrays();
            }
        }

        /// <summary>
        /// The bundle-load patch calls this straight after PopulateInitialResourceArrays, once the
        /// chained shard loads have completed.
        /// </summary>
        public void PopulateFullResourceArrays()
        {
            foreach (var definition in this.definitions)
            {
                Debug.Log("Populate " + definition.SubComplex);
                definition.PopulateFullResourceArrays();
            }
        }

        /// <summary>
        /// Shared by all instances and keyed by a resource set's persistentID. In the shown code,
        /// only TryGet adds entries to it.
        /// </summary>
        private static Dictionary<uint, MultiComplexResourceSetDataBlock> dataBlocks =
            new Dictionary<uint, MultiComplexResourceSetDataBlock>();

        /// <summary>
        /// COMPLEX_SERVICE and REFINERY both map to Expedition_Start, so merging either one feeds
        /// the sub-complexes of that complex. COMPLEX_MINING and COMPLEX_TECH map to their own
        /// complexes. Any other value, NONE included, throws ArgumentOutOfRangeException.
        /// </summary>
        public static Expedition.Complex GetComplexNameFromBundleName(AssetBundleName bundleName)
        {
            switch (bundleName)
            {
                case AssetBundleName.COMPLEX_MINING:
                    return Expedition.Complex.Mining;
                case AssetBundleName.COMPLEX_SERVICE:
                    return Expedition.Complex.Expedition_Start;
                case AssetBundleName.COMPLEX_TECH:
                    return Expedition.Complex.Tech;
                case AssetBundleName.REFINERY:
                    return Expedition.Complex.Expedition_Start;
                default:
                    throw new ArgumentOutOfRangeException(nameof(bundleName),
                        "The given bundle name cannot be resolved to a complex");
            }
        }

        /// <summary>
        /// Returns true only when the set's ComplexType is Expedition_Start. Example: the first
        /// call for a set with persistentID 12 builds a new instance from that set alone and caches
        /// it. A second call with ID 12 returns the cached instance without merging again, even if
        /// the set's data has changed since. Any other complex type yields null and false and
        /// leaves the cache untouched.
        /// </summary>
        public static bool TryGet(ComplexResourceSetDataBlock resourceSet,
            out MultiComplexResourceSetDataBlock datablock)
        {
            if (resourceSet.ComplexType == Expedition.Complex.Expedition_Start)
            {
                if (!dataBlocks.TryGetValue(resourceSet.persistentID, out datablock))
                {
                    // The constructor merges the set at once, so creating the instance also
                    // creates and populates the definitions for that set's sub-complexes.
                    datablock = new MultiComplexResourceSetDataBlock(resourceSet);
                    dataBlocks.Add(resourceSet.persistentID, datablock);
                }

                return true;
            }

            datablock = null;
            return false;
        }
    }
}
