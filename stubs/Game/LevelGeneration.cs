// Stand-in for the game's level generation (LevelGeneration, AIGraph, GameData's expedition data): layers and
// zones, the factory that runs build jobs batch by batch, the job that places warden objectives, and the
// function marker builder that spawns a terminal and sets it up.
using System;
using System.Collections.Generic;
using System.Linq;
using AIGraph;
using GameData;
using LevelGeneration;
using UnityEngine;

namespace GameData
{
    public enum eLocalZoneIndex
    {
        Zone_0,
        Zone_1,
        Zone_2,
        Zone_3,
        Zone_4,
        Zone_5,
        Zone_6,
        Zone_7
    }

    public enum ExpeditionFunction
    {
        None,
        Terminal
    }

    public class ZonePlacementWeights { }

    public class ZonePlacementData
    {
        public eLocalZoneIndex LocalIndex;

        public ZonePlacementWeights Weights = new();
    }

    public class LayerObjectiveData
    {
        public Il2CppSystem.Collections.Generic.List<Il2CppSystem.Collections.Generic.List<ZonePlacementData>> ZonePlacementDatas = new();
    }

    public class ExpeditionLayerData
    {
        public LayerObjectiveData ObjectiveData = new();
    }

    public class ExpeditionInTierData
    {
        public uint LevelLayoutData;

        public uint SecondaryLayout;

        public uint ThirdLayout;

        public ExpeditionLayerData MainLayerData = new();

        public ExpeditionLayerData SecondaryLayerData = new();

        public ExpeditionLayerData ThirdLayerData = new();
    }

    public class TerminalLogFileData
    {
        public string FileName;

        public string FileContent;

        public uint AttachedAudioFile;

        public int AttachedAudioByteSize;

        public uint PlayerDialogToTriggerAfterAudio;
    }

    public class TerminalStartStateData { }
}

namespace AIGraph
{
    public class AIG_CourseNode
    {
        public LG_Zone m_zone;

        public LG_Area m_area;

        public LG_LayerType LayerType => m_zone.m_layer.m_type;
    }
}

namespace LevelGeneration
{
    public enum LG_LayerType : byte
    {
        MainLayer,
        SecondaryLayer,
        ThirdLayer
    }

    public enum LG_NavInfoFormat
    {
        ZoneNames_And_ServerDistance,
        Long,
        Full_And_Number_With_Underscore,
        Underscores_And_Capitals,
        Brackets_And_Capitals
    }

    public class LG_ZoneNavInfo
    {
        public int Number;

        public string Suffix;

        public string GetFormattedText(LG_NavInfoFormat format) => "ZONE_" + Number;
    }

    /// <summary>
    /// The level's floor: its layers, and the game objects built on it.
    /// </summary>
    public partial class LG_Floor
    {
        public Il2CppSystem.Collections.Generic.List<LG_Layer> m_layers = new();

        public bool TryGetLayer(LG_LayerType type, out LG_Layer layer)
        {
            layer = m_layers.Find(l => l.m_type == type);
            return layer != null;
        }
    }

    public class LG_Layer
    {
        public LG_LayerType m_type;

        public LG_LayerBuildData m_buildData = new();

        public Il2CppSystem.Collections.Generic.List<LG_Zone> m_zones = new();

        public Il2CppSystem.Collections.Generic.Dictionary<eLocalZoneIndex, LG_Zone> m_zonesByLocalIndex = new();

        /// <summary>
        /// Stand-in for the game's zone build: a zone of the layer with one area.
        /// </summary>
        public LG_Zone AddZone(eLocalZoneIndex localIndex, int number)
        {
            var zone = new GameObject("Zone_" + number).AddComponent<LG_Zone>();
            zone.m_layer = this;
            zone.LocalIndex = localIndex;
            zone.Alias = number;
            zone.NavInfo.Number = number;
            var area = new GameObject("Area").AddComponent<LG_Area>();
            area.m_zone = zone;
            area.m_courseNode = new AIG_CourseNode { m_zone = zone, m_area = area };
            area.transform.SetParent(zone.transform, true);
            zone.m_areas.Add(area);
            m_zones.Add(zone);
            m_zonesByLocalIndex[localIndex] = zone;
            return zone;
        }
    }

    public class LG_Zone : MonoBehaviour
    {
        public LG_Layer m_layer;

        public LG_Layer Layer => m_layer;

        public int ID;

        public int Alias;

        public LG_ZoneSettings m_settings = new();

        public LG_ZoneExpander m_sourceExpander;

        public LG_Gate m_sourceGate;

        public eLocalZoneIndex LocalIndex;

        public LG_ZoneNavInfo NavInfo = new();

        public Il2CppSystem.Collections.Generic.List<LG_Area> m_areas = new();

        public Il2CppSystem.Collections.Generic.List<LG_ComputerTerminal> TerminalsSpawnedInZone = new();

        /// <summary>
        /// The log files the zone's data gives its terminals.
        /// </summary>
        public Il2CppSystem.Collections.Generic.List<TerminalLogFileData> m_localTerminalLogFiles = new();
    }

    public class SeededRandom
    {
        private readonly System.Random random;

        public SeededRandom(int seed) => random = new System.Random(seed);

        public int Range(int min, int max, string debugReason) => random.Next(min, max);

        public float Value(string debugReason) => (float)random.NextDouble();
    }

    public static class Builder
    {
        public static SeededRandom SessionSeedRandom = new(0);

        public static LG_Floor CurrentFloor;

        public static LG_Area m_elevatorArea;

        public static LG_Area GetElevatorArea() => m_elevatorArea;

        public static SeededRandom BuildSeedRandom = new(0);

        public static ComplexResourceSetDataBlock ComplexResourceSetBlock;

        public static Il2CppSystem.Collections.Generic.List<LG_LayerBuildData> LayerBuildDatas = new();
    }

    public abstract class LG_FactoryJob : Il2CppSystem.Object
    {
        /// <summary>
        /// True when the job is done; false has the factory poll it again.
        /// </summary>
        public abstract bool Build();

        public virtual string GetName() => GetType().Name;
    }

    /// <summary>
    /// Runs the injected jobs, lowest batch first; a job may inject more. A job that is not done stops the run,
    /// and the next run polls it again.
    /// </summary>
    public static class LG_Factory
    {
        public static Il2CppSystem.Action OnFactoryBuildDone;

        public enum BatchName
        {
            Setup,
            SecDoorAndDimensionTransition,
            Geo_AreaSetup,
            Geo_CullCheck,
            Plug,
            PlugToGate,
            Gate,
            Door,
            Nav,
            Cull,
            Distribution,
            FunctionMarkers,
            WardenObjectives_PostSpawn
        }

        public enum LogDetailLevel
        {
            Highest = 10
        }

        private static readonly SortedDictionary<BatchName, Queue<LG_FactoryJob>> batches = new();

        public static void InjectJob(LG_FactoryJob job, BatchName batch)
        {
            if (!batches.TryGetValue(batch, out var jobs))
            {
                batches[batch] = jobs = new();
            }
            jobs.Enqueue(job);
        }

        /// <summary>
        /// Runs jobs until all are done (true, and the build-done callbacks run) or one is not done yet (false).
        /// </summary>
        public static bool BuildJobs()
        {
            if (batches.Count == 0)
            {
                return true;
            }
            while (batches.Count > 0)
            {
                var (batch, jobs) = batches.First();
                if (!jobs.Peek().Build())
                {
                    return false;
                }
                jobs.Dequeue();
                if (jobs.Count == 0)
                {
                    batches.Remove(batch);
                }
            }
            OnFactoryBuildDone?.Invoke();
            return true;
        }

        public static void DEBUG_LOG(LogDetailLevel detailLevel, string message) => Debug.Log(message);

        // The game's selectors and spawners place the props and markers inside a prefab, which the stand-in has not.
        public static void FindAndBuildSelectorsAndSpawners(GameObject go, bool debug) { }
    }

    /// <summary>
    /// A job of the game's that builds a custom geomorph's logic late in the build.
    /// </summary>
    public class LG_LateGeomorphBuildJob : LG_FactoryJob
    {
        public iLG_CustomGeomorphLogic m_logic;

        public Expedition.SubComplex m_subComplex;

        public LG_LateGeomorphBuildJob(iLG_CustomGeomorphLogic logic, Expedition.SubComplex subComplex)
        {
            m_logic = logic;
            m_subComplex = subComplex;
        }

        public override bool Build() => true;

        public override string GetName() => nameof(LG_LateGeomorphBuildJob);
    }

    /// <summary>
    /// The game's navigation info for the level's zones; the info itself is not in the stand-in.
    /// </summary>
    public class LG_GenerateNavigationInfoJob : LG_FactoryJob
    {
        public override bool Build() => true;
    }

    /// <summary>
    /// Places the layer's warden objective. The game's own placement, a terminal in the first zone of each
    /// placement group, stands in for the game's rules.
    /// </summary>
    public class LG_Distribute_WardenObjective : LG_FactoryJob
    {
        public LG_Layer m_layer;

        public WardenObjectiveDataBlock m_dataBlockData;

        public LayerObjectiveData m_objDataForLayer;

        public LG_Distribute_WardenObjective(LG_Layer layer) => m_layer = layer;

        public override bool Build()
        {
            if (!WardenObjectiveManager.TryGetWardenObjectiveDataForLayer(m_layer.m_type, out m_dataBlockData))
            {
                return true;
            }
            var expedition = RundownManager.ActiveExpedition;
            m_objDataForLayer = m_layer.m_type switch
            {
                LG_LayerType.MainLayer => expedition.MainLayerData.ObjectiveData,
                LG_LayerType.SecondaryLayer => expedition.SecondaryLayerData.ObjectiveData,
                _ => expedition.ThirdLayerData.ObjectiveData
            };
            foreach (var group in m_objDataForLayer.ZonePlacementDatas)
            {
                var zone = m_layer.m_zones.Find(z => z.LocalIndex == group[0].LocalIndex);
                if (zone != null)
                {
                    FindFunctionMarkerInZoneAndUseAsWardenObjective(zone, group[0].Weights, m_dataBlockData, expedition, ExpeditionFunction.Terminal);
                }
            }
            return true;
        }

        /// <summary>
        /// Takes a function marker in the zone for the objective: its builder is injected to spawn the item.
        /// </summary>
        public void FindFunctionMarkerInZoneAndUseAsWardenObjective(LG_Zone zone, ZonePlacementWeights weights, WardenObjectiveDataBlock data, ExpeditionInTierData expData, ExpeditionFunction function)
        {
            var marker = new LG_FunctionMarkerBuilder
            {
                m_node = zone.m_areas[0].m_courseNode,
                m_function = function,
                m_isWardenObjective = true,
                m_localTerminalLogFiles = zone.m_localTerminalLogFiles
            };
            LG_Factory.InjectJob(marker, LG_Factory.BatchName.FunctionMarkers);
        }
    }

    public class LG_FunctionMarkerBuilder : LG_FactoryJob
    {
        public AIG_CourseNode m_node;

        public ExpeditionFunction m_function;

        public bool m_isWardenObjective;

        public TerminalStartStateData m_terminalStartStateData = new();

        public Il2CppSystem.Collections.Generic.List<TerminalLogFileData> m_localTerminalLogFiles = new();

        /// <summary>
        /// Spawns the function's object (a terminal) in the marker's zone and sets it up.
        /// </summary>
        public override bool Build()
        {
            var go = new GameObject(m_function.ToString());
            if (m_function == ExpeditionFunction.Terminal)
            {
                go.AddComponent<LG_ComputerTerminal>().SpawnNode = m_node;
            }
            SetupFunctionGO(m_node.LayerType, go);
            return true;
        }

        public void SetupFunctionGO(LG_LayerType layer, GameObject GO)
        {
            var terminal = GO.GetComponentInChildren<LG_ComputerTerminal>();
            if (terminal == null)
            {
                return;
            }
            terminal.Setup(m_terminalStartStateData);
            m_node.m_zone.TerminalsSpawnedInZone.Add(terminal);
            foreach (var file in m_localTerminalLogFiles)
            {
                terminal.AddLocalLog(file);
            }
        }
    }
}
