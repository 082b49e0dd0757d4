using System.IO;
using Fendavex.CustomProgression;
using Fendavex.CustomProgression.Data;
using GameData;
using HarmonyLib;
using LevelGeneration;
using MTFO.Managers;

namespace CustomLevelProgression
{
    /// <summary>
    /// Light sequences are the light data presets of the progression data block
    /// (GameData_ProgressionDataBlock_bin.json in MTFO's custom folder, read at start-up). Activating one fades
    /// every light of the level to it.
    /// </summary>
    public static class LightSequenceManager
    {
        public static void ActivateSequence(uint sequenceID)
        {
            var data = ProgressionDataBlock.Instance?.LightData?.Find(light => light.persistentID == sequenceID);
            if (data == null)
                return;

            foreach (var light in UnityEngine.Object.FindObjectsOfType<LG_Light>())
            {
                var controller = light.GetComponent<ProgressionLightController>() ?? light.gameObject.AddComponent<ProgressionLightController>();
                controller.Setup(data);
            }
        }

        [HarmonyPatch(typeof(GS_Startup), nameof(GS_Startup.Enter))]
        private static class StartupHook
        {
            public static void Postfix()
            {
                var path = Path.Combine(ConfigManager.CustomPath, "GameData_ProgressionDataBlock_bin.json");
                if (ConfigManager.HasCustomContent && File.Exists(path))
                    ProgressionDataBlock.Load(path);
            }
        }
    }
}
