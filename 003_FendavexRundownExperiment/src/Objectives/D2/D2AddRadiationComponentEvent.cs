using CustomLevelProgression;
using CustomLevelProgression.CustomEvents;
using CustomLevelProgression.DataBlocks;
using UnityEngine;

namespace Fendavex.RundownExperiment.Objectives.D2
{
    public class D2AddRadiationComponentEvent : CustomEvent
    {
        public D2AddRadiationComponentEvent() : base(5310u)
        {
        }

        public override void Activate(EventInfo info)
        {
            Activate();
        }

        /// <summary>
        /// Adds a component to the local player only; each call adds another component. Setup must
        /// still be called before it does anything.
        /// </summary>
        public void Activate()
        {
            ExtendedPlayerAgent.LocalPlayer.gameObject.AddComponent<D2PlayerRadiationComponent>();
        }
    }
}
