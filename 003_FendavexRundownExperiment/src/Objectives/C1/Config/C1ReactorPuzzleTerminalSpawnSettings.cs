/*
 * One terminal spawn entry: its valid spawn options, a persistent ID, a name and an
 * internalEnabled flag.
 */
using System.Collections.Generic;

namespace Fendavex.RundownExperiment.Objectives.C1.Config
{
    public class C1ReactorPuzzleTerminalSpawnSettings
    {
        public List<C1ReactorPuzzleTerminalValidSpawn> ValidSpawns { get; set; }
        public uint persistentID { get; set; }
        public string name { get; set; }
        
        public bool internalEnabled { get; set; }
    }
}
