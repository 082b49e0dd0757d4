/*
 * Syringe effect that heals the owner with a relative amount of 1, then sets infection to zero
 * using the fog-damage infection effect.
 */
using Fendavex.CustomSyringes;
using Player;

namespace Fendavex.RundownExperiment.Syringes
{
    public class Mono_Syringe : CustomSyringe
    {
        public override void OnInject(SyringeFirstPerson syringe)
        {
            PlayerBackpackManager.PickupHealthRel(1, syringe.Owner);
            syringe.Owner.Damage.ModifyInfection(
                new pInfection
                {
                    amount = 0f,
                    mode = pInfectionMode.Set,
                    effect = pInfectionEffect.FogDamage
                }, true, true);
        }
    }
}
