using Fendavex.CustomSyringes;

namespace Fendavex.RundownExperiment.Syringes
{
    public class IL2CPP_Syringe : CustomSyringe
    {
        public override void OnInject(SyringeFirstPerson syringe)
        {
            // Deals the full max health as no-air damage, which downs the player.
            syringe.Owner.Damage.NoAirDamage(syringe.Owner.Damage.HealthMax);
        }
    }
}
