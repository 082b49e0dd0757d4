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
        /// Adds a component to the local player only and sets it up; each call adds another
        /// component.
        /// </summary>
        public void Activate()
        {
            ExtendedPlayerAgent.LocalPlayer.gameObject.AddComponent<D2PlayerRadiationComponent>().Setup();
        }
    }
}
