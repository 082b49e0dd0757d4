/*
 * Plain state struct: reactor status, temperature, round index, offset, and the IP and code
 * values.
 */
using Fendavex.RundownExperiment.Networking;

namespace Fendavex.RundownExperiment.Objectives.C1
{
    public struct pC1ReactorState
    {
        public eC1ReactorStatus status;
        public float temperature;
        public int roundIndex;
        public float offset;
        public pC1ReactorIP interactIP;
        public pC1ReactorCode interactCode;
    }
}
