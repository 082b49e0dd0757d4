using Fendavex.RundownExperiment.Networking;
using System;

namespace Fendavex.RundownExperiment.Objectives.C1
{
    /// <summary>
    /// The Type of Reactor Interaction
    /// </summary>
    public enum eC1ReactorInteractionType
    {
        /// <summary>
        /// Interaction to control the RundownExperimentObjectiveC1 on when to start the reactor.
        /// </summary>
        InitiateStartup,

        /// <summary>
        /// A Type of Interaction to upload ip and code.
        /// </summary>
        UploadCode,

        /// <summary>
        /// Desynchronized change states event.
        /// </summary>
        ChangeReactorRoundState,

        /// <summary>
        /// FORCE IKNOW (from: RundownExperimentObjectiveC1)
        /// </summary>
        StartNextRound,

        /// <summary>
        /// Used in Waves state. so change the temperature through multiplexer button inputs.
        /// </summary>
        AdjustTemperature,

        /// <summary>
        /// Used in Waves state wtihout multiplexer button.
        /// </summary>
        Solve
    }

    /// <summary>
    /// Names that are sent over the network in place of the round state objects they relate to.
    /// </summary>
    public enum C1ReactorRoundStateName
    {
        /// <summary>
        /// Related to <see cref="ReactorRoundState.None"/>
        /// </summary>
        None,
        /// <summary>
        /// Related to <see cref="ReactorRoundState.Prepare"/>
        /// </summary>
        Preparing,
        /// <summary>
        /// Related to <see cref="ReactorRoundState.Warmup"/>
        /// </summary>
        Warmup,
        /// <summary>
        /// Related to <see cref="ReactorRoundState.Action"/>
        /// </summary>
        Waves,
        /// <summary>
        /// Related to <see cref="ReactorRoundState.Verify"/>
        /// </summary>
        Verification,
        /// <summary>
        /// Related to <see cref="ReactorRoundState.Failed"/>
        /// </summary>
        Failed
    }
    /// <summary>
    /// Sent as a request. Which fields matter depends on type: newRoundState goes with
    /// ChangeReactorRoundState, newTemperature with AdjustTemperature, and code and ip with
    /// UploadCode.
    /// </summary>
    public struct pC1ReactorInteraction
    {
        public eC1ReactorInteractionType type;
        
        public C1ReactorRoundStateName newRoundState;
        public float newTemperature;

        public pC1ReactorCode code;
        public pC1ReactorIP ip;

        /// <summary>
        /// How long has this command been delayed in seconds.
        /// </summary>
        public float offset;
    }
}
