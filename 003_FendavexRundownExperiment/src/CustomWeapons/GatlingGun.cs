/*
 * Handler for persistent ID 72 whose prefix returns true and whose Fire only calls the empty base
 * method.
 */
using Gear;

namespace Fendavex.RundownExperiment.CustomWeapons {
    public class GatlingGun : CustomWeapon {
		public GatlingGun() : base(72) {

		}

        public override bool FirePrefix(BulletWeapon weaponInstance) {
            return true;
        }

        public override void Fire(BulletWeapon weaponInstance) {
            base.Fire(weaponInstance);
        }


    }
}
