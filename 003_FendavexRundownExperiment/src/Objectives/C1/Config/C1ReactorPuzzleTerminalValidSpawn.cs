/*
 * Flags saying which terminal roles a spawn option has: code, management and upload.
 */
namespace Fendavex.RundownExperiment.Objectives.C1.Config
{
    public class C1ReactorPuzzleTerminalValidSpawn
    {
        public bool HasCodeTerminal { get; set; }
        public bool HasManagementTerminal { get; set; }
        public bool HasUploadTerminal { get; set; }
}
}
