/*
 * Level build step: for each zone placement list of the main layer's objective, it picks one local
 * zone index and assigns it as ValidZone on every registered reactor puzzle.
 */
using CustomLevelProgression;
using Fendavex.RundownExperiment.Objectives.C1;
using Fendavex.RundownExperiment.Utilities;
using GameData;
using LevelGeneration;
using Newtonsoft.Json;
using System;

namespace Fendavex.RundownExperiment.Objectives.C1
{
    public class LG_DistributeC1PuzzleJob
    {
        public static System.IntPtr JobInstance;
        /// <summary>
        /// Always returns true, even with no placement data. Each outer pass overwrites ValidZone
        /// on all puzzles, so the pick from the last list is the one that remains.
        /// </summary>
        public static bool Build(LG_LateGeomorphBuildJob instance)
        {
            var puzzles = C1ReactorPuzzle.puzzles;
            var settings = RundownManager.ActiveExpedition.MainLayerData.ObjectiveData.ZonePlacementDatas;
            if (settings.Count == 0)
            {
                Log.Error("No placement settings");
                return true;
            }
            for (int i = 0; i < settings.Count; i++)
            { 
                var zoneSettings = settings[i];
                eLocalZoneIndex pick;
                if (zoneSettings.Count == 1)
                    pick = zoneSettings[0].LocalIndex;
                else
                {
                    Log.Error("Picking zone settings...");
                    // Draws from a range ten times the list size and divides by ten; for example,
                    // with 3 entries a draw of 27 gives index 2.
                    pick = zoneSettings[LevelGeneration.Builder.SessionSeedRandom.Range(0, zoneSettings.Count * 10, "LG_DistributeC1PuzzleJob.PickSettings") / 10].LocalIndex;
                }
                foreach (var puzzle in puzzles)
                {
                    puzzle.ValidZone = pick;
                }
            }
            return true;
        }
    }
}
