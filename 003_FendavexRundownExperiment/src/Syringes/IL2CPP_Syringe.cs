using Fendavex.CustomSyringes;

namespace Fendavex.RundownExperiment.Syringes
{
    public class IL2CPP_Syringe : CustomSyringe
    {
        public override void OnInject(SyringeFirstPerson syringe)
        {
            // Heals by the full max health amount through the no-air damage path.
            syringe.Owner.Damage.NoAirDamage(syringe.Owner.Damage.HealthMax);
        }
    }
}
