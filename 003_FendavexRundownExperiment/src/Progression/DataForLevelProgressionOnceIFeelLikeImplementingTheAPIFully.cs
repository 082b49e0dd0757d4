/*
 * Describes a JSON-driven level progression format: a sample document held as a string, plus the
 * classes and enums its keys map onto. Each LevelProgressionData entry names a level by tier and
 * expedition index and lists conditions. Each condition points at a referenced level and a
 * required state, and carries the door, intel and light events to run once it is met. Light events
 * target an eSelectedLayer and can override settings per zone through CustomZoneLightSettings. The
 * enums are numbered from zero, which is how the sample's integers line up with their members.
 */
using Player;
using System.Collections.Generic;

namespace Fendavex.RundownExperiment.Progression
{
    internal class DataForLevelProgressionOnceIFeelLikeImplementingTheAPIFully
    {
        /// <summary>
        /// Sample with two tier-1 entries. The first, for expedition index 0, requires index 1 to
        /// be exactly at state 0, then runs one light event with Layer 3 (eSelectedLayer.AllLayers)
        /// and Operation 2 (MultiplyByIntensity) by 0.05. The second, for index 1, refers to itself
        /// at exactly state 1. It runs a door event of Type 0 (DoorEventType.Unlock) on local zone
        /// index 1, an intel message, and a light multiply by 1 that also disables light animators.
        /// </summary>
        static readonly string CURRENT_JSON =
            "{\r\n" +
            "    \"LevelProgression\": [\r\n" +
            "        {\r\n" +
            "            \"Level\": {\r\n" +
            "                \"Tier\": 1,\r\n" +
            "                \"ExpeditionIndex\": 0\r\n" +
            "            },\r\n" +
            "            \"Data\": [\r\n" +
            "                {\r\n" +
            "                    \"ReferencedLevel\": {\r\n" +
            "                        \"Tier\": 1,\r\n" +
            "                        \"ExpeditionIndex\": 1\r\n" +
            "                    },\r\n" +
            "                    \"RequiredState\": 0,\r\n" +
            "                    \"CanStateBeGreaterThanRequiredState\": false,\r\n" +
            "                    \"EventsOnMet\": {\r\n" +
            "                        \"DoorEvents\": [],\r\n" +
            "                        \"IntelEvents\": [],\r\n" +
            "                        \"LightEvents\": [\r\n" +
            "                            {\r\n" +
            "                                \"Delay\": 0.0,\r\n" +
            "                                \"Layer\": 3,\r\n" +
            "                                \"LayerSettings\": {\r\n" +
            "                                    \"IntensitySettings\": [\r\n" +
            "                                        {\r\n" +
            "                                            \"Intensity\": 0.05,\r\n" +
            "                                            \"Operation\": 2\r\n" +
            "                                        }\r\n" +
            "                                    ],\r\n" +
            "                                    \"DisableLightAnimators\": false\r\n" +
            "                                },\r\n" +
            "                                \"ZoneOverrideSettings\": []\r\n" +
            "                            }\r\n" +
            "                        ]\r\n" +
            "                    }\r\n" +
            "                }\r\n" +
            "            ]\r\n" +
            "        },\r\n" +
            "        {\r\n" +
            "            \"Level\": {\r\n" +
            "                \"Tier\": 1,\r\n" +
            "                \"ExpeditionIndex\": 1\r\n" +
            "            },\r\n" +
            "            \"Data\": [\r\n" +
            "                {\r\n" +
            "                    \"ReferencedLevel\": {\r\n" +
            "                        \"Tier\": 1,\r\n" +
            "                        \"ExpeditionIndex\": 1\r\n" +
            "                    },\r\n" +
            "                    \"RequiredState\": 1,\r\n" +
            "                    \"CanStateBeGreaterThanRequiredState\": false,\r\n" +
            "                    \"EventsOnMet\": {\r\n" +
            "                        \"DoorEvents\": [\r\n" +
            "                            {\r\n" +
            "                                \"Delay\": 0.0,\r\n" +
            "                                \"Type\": 0,\r\n" +
            "                                \"LocalZoneIndex\": 1,\r\n" +
            "                                \"Layer\": 0\r\n" +
            "                            }\r\n" +
            "                        ],\r\n" +
            "                        \"IntelEvents\": [\r\n" +
            "                            {\r\n" +
            "                                \"Delay\": 10.0,\r\n" +
            "                                \"Text\": \"> msgCat::Obj.Info\\r\\n>\\r\\n<size=200%><color=red>Uplinks established - Lockdown to <color=orange>ZONE_21</color> lifted</color></size>\",\r\n" +
            "                                \"TextVisibleDuration\": 10.0,\r\n" +
            "                                \"AddInfoAndChecksum\": true\r\n" +
            "                            }\r\n" +
            "                        ],\r\n" +
            "                        \"LightEvents\": [\r\n" +
            "                            {\r\n" +
            "                                \"Delay\": 0.0,\r\n" +
            "                                \"Layer\": 3,\r\n" +
            "                                \"LayerSettings\": {\r\n" +
            "                                    \"IntensitySettings\": [\r\n" +
            "                                        {\r\n" +
            "                                            \"Intensity\": 1,\r\n" +
            "                                            \"Operation\": 2\r\n" +
            "                                        }\r\n" +
            "                                    ],\r\n" +
            "                                    \"DisableLightAnimators\": true\r\n" +
            "                                },\r\n" +
            "                                \"ZoneOverrideSettings\": []\r\n" +
            "                            }\r\n" +
            "                        ]\r\n" +
            "                    }\r\n" +
            "                }\r\n" +
            "            ]\r\n" +
            "        }\r\n" +
            "    ]\r\n" +
            "}";

        /// <summary>
        /// Level says which level the conditions in Data belong to; Data may hold several
        /// conditions, each with its own events.
        /// </summary>
        public class LevelProgressionData
        {
            public LevelInfoData Level { get; set; }
            public List<ProgressionInfoData> Data { get; set; }
        }


        /// <summary>
        /// A level is identified by tier plus an expedition index that starts at 0, as the sample's
        /// indexes 0 and 1 show; Tier is written as a number and maps to eRundownTier by value.
        /// </summary>
        public class LevelInfoData
        {
            public eRundownTier Tier { get; set; }
            public int ExpeditionIndex { get; set; }
        }

        public class ProgressionInfoData
        {
            public LevelInfoData ReferencedLevel { get; set; }
            /// <summary>
            /// Unsigned, so only zero or positive states can be expressed; both sample conditions
            /// pair it with CanStateBeGreaterThanRequiredState set to false.
            /// </summary>
            public uint RequiredState { get; set; }
            public bool CanStateBeGreaterThanRequiredState { get; set; }
            public CustomLevelEvents EventsOnMet { get; set; }
        }

        /// <summary>
        /// In the sample every list is present even when empty; the first condition has empty
        /// DoorEvents and IntelEvents and a single light event.
        /// </summary>
        public class CustomLevelEvents
        {
            public List<CustomDoorEvent> DoorEvents { get; set; }
            public List<CustomIntelEvent> IntelEvents { get; set; }
            public List<CustomLightEvent> LightEvents { get; set; }
        }

        public class CustomLightEvent
        {
            public float Delay { get; set; }
            public eSelectedLayer Layer { get; set; }
            public CustomLightSettings LayerSettings { get; set; }
            public List<CustomZoneLightSettings> ZoneOverrideSettings { get; set; }
        }

        public class CustomLightSettings
        {
            /// <summary>
            /// The sample JSON writes IntensitySettings as an array.
            /// </summary>
            public List<LightIntensitySettings> IntensitySettings { get; set; }
            public bool DisableLightAnimators { get; set; }
        }

        /// <summary>
        /// An override carries the same intensity list and animator flag as the layer-wide
        /// settings, plus the zone it applies to.
        /// </summary>
        public class CustomZoneLightSettings : CustomLightSettings
        {
            public GameData.eLocalZoneIndex LocalZoneIndex { get; set; }
        }

        /// <summary>
        /// Intensity is the operand of Operation; several steps can be listed in IntensitySettings,
        /// though the sample uses one per light event.
        /// </summary>
        public class LightIntensitySettings
        {
            public eIntensityOperation Operation { get; set; }
            public float Intensity { get; set; }
        }

        /// <summary>
        /// The sample's intel event uses Delay 10.0 and TextVisibleDuration 10.0 with the same text
        /// as LevelProgression.A2_UNLOCK. This matches the 10-second wait and 10-second visibility
        /// in LevelProgression.A2ObjectiveStatusText.
        /// </summary>
        public class CustomIntelEvent
        {
            public float Delay { get; set; }
            public string Text { get; set; }
            public float TextVisibleDuration { get; set; }
            public bool AddInfoAndChecksum { get; set; }
        }

        /// <summary>
        /// The target door is addressed by LocalZoneIndex within a layer of type LG_LayerType; Type
        /// picks one of the three DoorEventType actions.
        /// </summary>
        public class CustomDoorEvent
        {
            public float Delay { get; set; }
            public DoorEventType Type { get; set; }
            public GameData.eLocalZoneIndex LocalZoneIndex { get; set; }
            public LevelGeneration.LG_LayerType Layer { get; set; }
        }

        /// <summary>
        /// Default numbering gives Unlock 0, Open 1, ActivateChainedPuzzle 2; reordering members
        /// changes what stored integers mean.
        /// </summary>
        public enum DoorEventType
        {
            Unlock,
            Open,
            ActivateChainedPuzzle
        }

        /// <summary>
        /// Set is 0, AddToIntensity 1, MultiplyByIntensity 2; the sample's Operation 2 depends on
        /// this order.
        /// </summary>
        public enum eIntensityOperation
        {
            Set,
            AddToIntensity,
            MultiplyByIntensity
        }

        /// <summary>
        /// MainLayer is 0 and AllLayers is 3; both sample light events use 3.
        /// </summary>
        public enum eSelectedLayer
        {
            MainLayer,
            SecondaryLayer,
            ThirdLayer,
            AllLayers
        }
    }
}
