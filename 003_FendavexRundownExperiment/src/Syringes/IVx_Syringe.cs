/*
 * Syringe effect that sets the owner's melee buff timer to the current clock time plus 20, then
 * adds an infection amount drawn between 0.10 and 0.15.
 */
using Fendavex.CustomSyringes;
using UnityEngine;

namespace Fendavex.RundownExperiment.Syringes
{
    public class IVx_Syringe : CustomSyringe
    {
        public override void OnInject(SyringeFirstPerson syringe)
        {
            syringe.Owner.MeleeBuffTimer = Clock.Time + 20;
            syringe.Owner.Damage.ModifyInfection(new pInfection
            {
                amount = Random.Range(0.10f, 0.15f),
                mode = pInfectionMode.Add
            }, true, true);
        }
    }
}
