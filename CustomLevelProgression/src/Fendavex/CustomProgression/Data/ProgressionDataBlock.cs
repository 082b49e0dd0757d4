/*
 * Holds progression configuration deserialized from a JSON file with Newtonsoft.Json, and makes
 * light data reachable by persistentID. UpdateMaps builds an array indexed directly by
 * persistentID, so GetLightData is a single array read. UpdateMaps must run after LightData is
 * filled and before any lookup.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace Fendavex.CustomProgression.Data
{
    /// <summary>
    /// Instance is the block Load read last.
    /// </summary>
    public class ProgressionDataBlock
    {
        private static ProgressionDataBlock instance;
        public static ProgressionDataBlock Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Reads the block from a JSON file and maps its light data.
        /// </summary>
        public static void Load(string path)
        {
            instance = JsonConvert.DeserializeObject<ProgressionDataBlock>(File.ReadAllText(path));
            instance.UpdateMaps();
        }

        public List<CustomLightData> LightData { get; set; }
        public LevelProgressionData LevelProgression { get; set; }

        [JsonIgnore]
        private CustomLightData[] lightDataMapped;

        public void UpdateMaps()
        {
            uint maxID = 0;
            for (int x = 0; x < LightData.Count; x++)
            {
                if (LightData[x].persistentID > maxID)
                    maxID = LightData[x].persistentID;
            }

            // Sized to the largest ID plus one. For example, IDs 2 and 5 give six slots, with 0,
            // 1, 3 and 4 left null. A later entry with a repeated ID replaces the earlier one.
            lightDataMapped = new CustomLightData[maxID + 1];

            for (int x = 0; x < LightData.Count; x++)
            {
                var element = LightData[x];
                lightDataMapped[element.persistentID] = element;
            }
        }


        /// <summary>
        /// Returns null for IDs in the gaps; an ID above the largest one is outside the array.
        /// </summary>
        public CustomLightData GetLightData(uint persistentID)
        {
            return lightDataMapped[persistentID];
        }

    }

    
}
