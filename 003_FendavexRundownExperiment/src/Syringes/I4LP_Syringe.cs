/*
 * Syringe effect that heals the owner by a relative amount drawn between 0.15 and 0.25, then adds
 * an infection amount drawn between 0.10 and 0.15.
 */
using Fendavex.CustomSyringes;
using Player;
using UnityEngine;

namespace Fendavex.RundownExperiment.Syringes
{
    public class I4LP_Syringe : CustomSyringe
    {
        public override void OnInject(SyringeFirstPerson syringe)
        {
            PlayerBackpackManager.PickupHealthRel(Random.Range(0.15f, 0.25f), syringe.Owner);
            syringe.Owner.Damage.ModifyInfection(new pInfection
            {
                amount = Random.Range(0.10f, 0.15f),
                mode = pInfectionMode.Add
            }, true, true);
        }
    }
}
