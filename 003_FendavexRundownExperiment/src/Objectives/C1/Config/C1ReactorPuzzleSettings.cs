/*
 * Top-level C1 reactor puzzle config: terminal spawn entries plus reactor settings.
 */
using System.Collections.Generic;

namespace Fendavex.RundownExperiment.Objectives.C1.Config
{
    public class C1ReactorPuzzleSettings
    {
        public List<C1ReactorPuzzleTerminalSpawnSettings> TerminalSpawns { get; set; }
        public C1ReactorPuzzleReactorSettings ReactorSettings { get; set; }
    }
}
