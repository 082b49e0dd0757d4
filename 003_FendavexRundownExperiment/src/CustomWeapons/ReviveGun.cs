/*
 * After the weapon with persistent ID 68 fires, finds what the shot hit. It revives a downed
 * player there and triggers their revive interaction, or else instantly kills a living scout
 * enemy.
 */
using Agents;
using Enemies;
using Gear;
using GameData;
using Player;
using SNetwork;
using UnityEngine;

namespace Fendavex.RundownExperiment.CustomWeapons {
    public class ReviveGun : CustomWeapon {
		public ReviveGun() : base(68) {

		}

		/// <summary>
		/// Casts from the muzzle along the camera direction. On a miss it falls back to the object
		/// under the camera ray. It returns false when there is no owner or no object.
		/// </summary>
		private static bool GetHit(BulletWeapon weaponInstance, out GameObject? obj) {
			PlayerAgent owner = weaponInstance.Owner;
			if (owner == null) {
				obj = null;
				return false;
			}
			Weapon.WeaponHitData hitData = new Weapon.WeaponHitData {
				damageFalloff = weaponInstance.ArchetypeData.DamageFalloff,
				owner = owner,
				fireDir = owner.FPSCamera.CameraRayDir,
				hasFireDir = true,
				fireAtPos = weaponInstance.MuzzleAlign.position
			};
			if (Weapon.CastWeaponRay(weaponInstance.MuzzleAlign, ref hitData, 0)) {
				obj = hitData.rayHit.collider.gameObject;
				return true;
			} else {
				obj = owner.FPSCamera?.CameraRayObject;
				return obj != null;
			}
		}

        public override void Fire(BulletWeapon weaponInstance) {
			if (GetHit(weaponInstance, out GameObject? obj)) {

				PlayerAgent? player = obj?.GetComponentInChildren<PlayerAgent>() ?? obj?.GetComponentInParent<PlayerAgent>();
				if (player != null && !player.Alive) {
					player.Damage.OnRevive(new pSetHealthData {
						health = new SFloat16 {
							internalValue = 20,
						},
					});
					player.ReviveInteraction.TriggerInteractionAction();
					return;
				} else {
					EnemyAgent? agent = obj?.GetComponentInChildren<EnemyAgent>() ?? obj?.GetComponentInParent<EnemyAgent>();
					// Only living scouts with AI are killed; other enemies are left alone.
					if (agent != null && agent.AI != null && agent.Alive && agent.IsScout) {
						agent.Damage.InstantDead(true);
					}
				}

			}
		}
    }
}
