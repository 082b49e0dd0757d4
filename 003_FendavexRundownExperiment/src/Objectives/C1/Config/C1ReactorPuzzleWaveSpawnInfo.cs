/*
 * Pairs a population ID with a settings ID for one spawn.
 */
namespace Fendavex.RundownExperiment.Objectives.C1.Config
{
    public class C1ReactorPuzzleWaveSpawnInfo
    {
        public uint PopulationID { get; set; }
        public uint SettingsID { get; set; }
    }
}
