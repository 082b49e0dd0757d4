/*
 * Settings and runtime data for one reactor round. Public fields without JsonIgnore are the
 * settings loaded from JSON. The ignored fields are filled at level build by Setup and read by the
 * VerifyAndUpload state.
 */
using System.Collections.Generic;
using AIGraph;
using GameData;
using LevelGeneration;
using Mastermind;
using Newtonsoft.Json;
using SNetwork;
using UnityEngine;
using Fendavex.CustomTerminalPuzzles;
using Fendavex.RundownExperiment.TerminalPuzzles;
using HarmonyLib;

namespace Fendavex.RundownExperiment.TerminalPuzzles
{
    public class C1ReactorRound
    {
        /// <summary>
        /// Describes the same single round the puzzle builds when no data block is cached; the
        /// puzzle also uses this text's hash code as the data block key.
        /// </summary>
        public const string C1_Rounds = 
@"
[
    {
        ""waves"": [
            {
                ""m_wavePopulationID"": 3,
                ""m_waveSpawnSettingsID"": 53,
                ""m_delay"": 5.0,
                ""m_maxSpawnTime"": -1.0
            }
        ],
        ""chainedPuzzle"": 4,
        ""waveTime"": 60,
        ""codeTime"": 90,
        ""codeWeights"": [
            {
                ""LocalIndex"": 3,
                ""Weights"": {
                    ""Start"": 0.0,
                    ""Middle"": 500.0,
                    ""End"": 0.0
                }
            }
        ],
        ""uploadWeights"": [
            {
                ""LocalIndex"": 4,
                ""Weights"": {
                    ""Start"": 0.0,
                    ""Middle"": 500.0,
                    ""End"": 0.0
                }
            }
        ]
    }
]";


        public List<C1ReactorWave> waves;
        public float waveTime;
        public float codeTime;
        public List<ZonePlacementData> codeWeights;
        public List<ZonePlacementData> uploadWeights;
        public List<eLocalZoneIndex> doorsToUnlock;


        [JsonIgnore] public string code;
        [JsonIgnore] public string ip;
        [JsonIgnore] public LG_ComputerTerminal codeTerminal;
        [JsonIgnore] public LG_ComputerTerminal uploadTerminal;
        /// <summary>
        /// Set the first time VerifyAndUpload enters this round, so a retry does not add the log
        /// and upload command again.
        /// </summary>
        [JsonIgnore] public bool addedLogsAndCommands;

        /// <summary>
        /// Used when deserializing; any list that is absent from the JSON stays null, unlike with
        /// the other constructor.
        /// </summary>
        public C1ReactorRound()
        {
        }

        /// <summary>
        /// Creates a round whose lists are empty and ready to be filled in code.
        /// </summary>
        public C1ReactorRound(float waveTime, float codeTime)
        {
            this.waveTime = waveTime;
            this.codeTime = codeTime;

            waves = new List<C1ReactorWave>();
            codeWeights = new List<ZonePlacementData>();
            uploadWeights = new List<ZonePlacementData>();
            doorsToUnlock = new List<eLocalZoneIndex>();
        }

        /// <summary>
        /// Each call draws a fresh code word and IP address; either terminal may be null when no
        /// placement was found.
        /// </summary>
        public void Setup(LG_ComputerTerminal uploadTerminal, LG_ComputerTerminal codeTerminal)
        {
            this.code = SerialGenerator.GetCodeWord();
            this.ip = SerialGenerator.GetIpAddress();

            this.uploadTerminal = uploadTerminal;
            this.codeTerminal = codeTerminal;
        }
    }
}
