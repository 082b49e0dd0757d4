/*
 * Verification settings: code-in-terminal and IP-display flags, connect time, maximum connect
 * attempts and connection code time.
 */
namespace Fendavex.RundownExperiment.Objectives.C1.Config
{
    public class C1ReactorPuzzleVerificationStateSettings : C1ReactorPuzzleBaseStateSettings
    {
        public bool CodeInTerminal { get; set; }
        public bool DisplayIP { get; set; }
        public float ConnectTime { get; set; }
        public int MaxConnectAttempts { get; set; }
        public float ConnectionCodeTime { get; set; }
    }
}
