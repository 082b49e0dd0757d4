/*
 * One wave: its spawn entries, a stop-on-end flag, a spawn time and a delay.
 */
using System.Collections.Generic;

namespace Fendavex.RundownExperiment.Objectives.C1.Config
{
    public class C1ReactorPuzzleWaveInfo
    {
        public List<C1ReactorPuzzleWaveSpawnInfo> Spawns { get; set; }
        public bool StopWaveOnEnd { get; set; }
        public float SpawnTime { get; set; }
        public float Delay { get; set; }
    }
}
