/*
 * A timed hold interaction that adds nothing beyond CustomInteract_Timed except the native-pointer
 * constructor.
 */
using Fendavex.RundownExperiment.Interactions;
using System;

namespace Fendavex.RundownExperiment.Objectives.B1.Interactions
{
    public class CustomInteract_SynthesizeDrugs : CustomInteract_Timed
    {

        public CustomInteract_SynthesizeDrugs(IntPtr value) : base(value) { }
    }
}
