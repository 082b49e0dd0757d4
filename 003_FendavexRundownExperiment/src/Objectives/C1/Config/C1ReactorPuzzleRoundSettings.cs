/*
 * Groups the settings for each state of one reactor round: preparation, warm-up, verification and
 * wave.
 */
namespace Fendavex.RundownExperiment.Objectives.C1.Config
{
    public class C1ReactorPuzzleRoundSettings
    {
        public C1ReactorPuzzlePrepStateSettings PrepSettings { get; set; }
        public C1ReactorPuzzleWarmUpStateSettings WarmUpSettings { get; set; }
        public C1ReactorPuzzleVerificationStateSettings VerificationSettings { get; set; }
        public C1ReactorPuzzleWaveStateSettings WaveSettings { get; set; }
    }
}
