namespace Fendavex.RundownExperiment.Objectives.C1
{
    /// <summary>
    /// The Status of ReactorComponent
    /// </summary>
    public enum eC1ReactorStatus
    {
        /// <summary>
        /// "Reactor needs warm up from [Reactor Manager]"
        /// </summary>
        Idle,

        /// <summary>
        /// "Awaiting startup" "Startup from [Reactor Manager]"
        /// </summary>
        AwaitStartup,

        /// <summary>
        /// "Prepare for start," then automatically does -> Warm up
        /// </summary>
        Prep,

        /// <summary>
        /// Wait 5 seconds, then automatically does -> Waves
        /// </summary>
        WarmUp,

        /// <summary>
        /// Tick Temperature, round vars. hold button using "[Button ...] for a seconds" then -> Verification
        /// </summary>
        Waves,

        /// <summary>
        /// User Input.
        /// </summary>
        Verification,

        /// <summary>
        /// Cool down and eject code and ip.
        /// </summary>
        Solved,

        /// <summary>
        /// "Reactor Failed" hold button using "[Button ...] for a seconds to restart"
        /// </summary>
        Failed
    }
}
