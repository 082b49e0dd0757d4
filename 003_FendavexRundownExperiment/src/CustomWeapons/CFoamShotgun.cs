/*
 * Replaces the shotgun fire of the weapon with persistent ID 71 with pellets that spread foam.
 * FirePrefix casts one ray per pellet and sends each hit through BulletCFoamHit. It then performs
 * the firing side effects itself (animation, noise, recoil, shell, ammo) and returns false, so the
 * game's Shotgun.Fire is skipped. BulletCFoamHit plays an impact effect, applies falloff damage,
 * and spawns glue either on the enemy found through GetEnemyFromDamageable or as static glue at
 * the hit point.
 */
using Agents;
using Enemies;
using FX_EffectSystem;
using Gear;
using GameData;
using LevelGeneration;
using Player;
using SNetwork;
using UnityEngine;

namespace Fendavex.RundownExperiment.CustomWeapons {
	public class CFoamShotgun : CustomWeapon {
		const float GLUE_SIZE = 0.5f;

		public CFoamShotgun() : base(71) {

		}

        /// <summary>
        /// Instances that are not shotguns return true and fire through the game's own code.
        /// </summary>
        public override bool FirePrefix(BulletWeapon weaponInstance) {
			Shotgun weapon = weaponInstance.TryCast<Shotgun>();
			if (weapon != null) {
				Vector3 pos = weapon.MuzzleAlign.position;
				if (weapon.Owner.FPSCamera.CameraRayDist < 1f) pos = weapon.Owner.FPSCamera.Position;
				for (int i = 0; i < weapon.ArchetypeData.ShotgunBulletCount; i++) {
					float angle = weapon.m_segmentSize * i;
					float angOffsetX = 0f;
					float angOffsetY = 0f;
					// Pellet 0 flies straight, and pellet i sits on a circle of radius
					// ShotgunConeSize at angle m_segmentSize·i. With a segment size of π/2, pellet
					// 1 gets offsets (0, ConeSize) and pellet 2 gets (−ConeSize, 0).
					if (i > 0) {
						angOffsetX += weapon.ArchetypeData.ShotgunConeSize * Mathf.Cos(angle);
						angOffsetY += weapon.ArchetypeData.ShotgunConeSize * Mathf.Sin(angle);
					}
					Weapon.WeaponHitData hitData = new Weapon.WeaponHitData {
						maxRayDist = weapon.MaxRayDist,
						angOffsetX = angOffsetX,
						angOffsetY = angOffsetY,
						randomSpread = weapon.ArchetypeData.ShotgunBulletSpread,
						fireDir = (weapon.Owner.FPSCamera.CameraRayPos - pos).normalized
					};
					// Only pellets whose ray hits something get damage data and foam; on a miss
					// the effect target is set to the camera ray point instead.
					if (Weapon.CastWeaponRay(weapon.MuzzleAlign, ref hitData, pos, 0)) {
						hitData.owner = weapon.Owner;
						hitData.damage = weapon.ArchetypeData.Damage;
						hitData.staggerMulti = weapon.ArchetypeData.StaggerDamageMulti;
						hitData.precisionMulti = weapon.ArchetypeData.PrecisionDamageMulti;
						hitData.damageFalloff = weapon.ArchetypeData.DamageFalloff;
						BulletCFoamHit(hitData, true, i);
						FX_Manager.EffectTargetPosition = hitData.rayHit.point;
					} else FX_Manager.EffectTargetPosition = weapon.Owner.FPSCamera.CameraRayPos;
					FX_Manager.PlayLocalVersion = false;
					BulletWeapon.s_tracerPool.AquireEffect().Play(null, weapon.MuzzleAlign.position, Quaternion.LookRotation(hitData.fireDir));
				}
				weapon.TriggerFireAnimSequence();
				weapon.Owner.Noise = Agent.NoiseType.Weapon;
				weapon.ApplyRecoil(true);
				weapon.ApplyFireFeedback();
				weapon.m_muzzleFlash?.Play();
				if (weapon.ShellCasingData != null)
					WeaponShellManager.EjectShell(weapon.ShellCasingData.ShellCasingType, weapon.ShellEjectAlign.position, weapon.ShellEjectAlign.rotation, weapon.ShellEjectAlign.forward);
				weapon.FPItemHolder.DontRelax();
				// Fired bullets are registered once per trigger pull, not once per pellet, and the
				// clip loses one round.
				weapon.Owner.Sync.RegisterFiredBullets(1);
				for (int i = 0; i < weapon.m_itemPartAnimators.Count; i++)
					weapon.m_itemPartAnimators[i].CrossFadeInFixedTime("Fire", 0f, 0);
				weapon.m_lastFireTime = Clock.Time;
				if (weapon.Owner.IsLocallyOwned) PlayerAgent.LastLocalShotFiredTime = weapon.m_lastFireTime;
				weapon.m_clip--;
				weapon.UpdateAmmoStatus();
				return false;
			} else return true;
        }

		/// <summary>
		/// Returns true only when doDamage is set and a damageable was hit. Foam spawns on every
		/// call, either on an enemy or at the hit point.
		/// </summary>
		public static bool BulletCFoamHit(Weapon.WeaponHitData weaponRayData, bool doDamage, int index, float additionalDis = 0, uint damageSearchID = 0U) {
			// Glue starts at scale 0.5, and its volume is m_volumeConst·π·0.5³, which is
			// m_volumeConst·0.3927.
			GlueVolumeDesc glueData = new GlueVolumeDesc {
				currentScale = 0.5f,
				volume = GlueGunProjectile.m_volumeConst * 3.141593f * Mathf.Pow(0.5f, 3f),
				expandVolume = 3f
			};
			// The projectile ID is the current glue projectile count plus the pellet index, so the
			// pellets of one shot get distinct IDs. With 5 existing projectiles, pellets 0 to 7
			// get IDs 5 to 12.
			uint gpId = (uint)(ProjectileManager.Current.m_glueGunProjectiles.Count + index);
			//Will spawn a glue/foam if not hit an enemy
			bool spawnGlue = true;
			GameObject gameObject = weaponRayData.rayHit.collider.gameObject;
			bool hit = false;
			if (gameObject != null) {
				IDamageable damageable = null;
				ColliderMaterial colliderMaterial = gameObject.GetComponent<ColliderMaterial>();
				// The impact effect is never local-only.
				bool localOnly = false;
				bool vfxCulling = (LayerManager.MASK_VALID_FOR_DECALS & gameObject.layer) == 0;
				if (colliderMaterial != null) {
					FX_Manager.PlayEffect(localOnly, (FX_GroupName)colliderMaterial.MaterialId, null, weaponRayData.rayHit.point, Quaternion.LookRotation(weaponRayData.rayHit.normal), vfxCulling);
					damageable = colliderMaterial.Damageable;
				} else FX_Manager.PlayEffect(localOnly, FX_GroupName.Concrete, null, weaponRayData.rayHit.point, Quaternion.LookRotation(weaponRayData.rayHit.normal), vfxCulling);
				if (doDamage) {
					float distance = weaponRayData.rayHit.distance + additionalDis;
					float damage = weaponRayData.damage;
					// Beyond falloff.x, damage scales down linearly toward falloff.y and is
					// floored at s_falloffMin. With x = 10, y = 30 and a distance of 20, the
					// factor is 1 − 10/20 = 0.5.
					if (distance > weaponRayData.damageFalloff.x) {
						float falloff = Mathf.Max(1f - (distance - weaponRayData.damageFalloff.x) / (weaponRayData.damageFalloff.y - weaponRayData.damageFalloff.x), BulletWeapon.s_falloffMin);
						damage *= falloff;
					}
					if (Weapon.SuperWeapons) damage *= 100f;
					if (damageable == null) damageable = gameObject.GetComponent<IDamageable>();
					hit = damageable != null;
					// A non-zero search ID lets each base damageable take damage only once per ID:
					// the first hit stamps the ID, and later hits carrying the same ID are
					// skipped.
					if (hit && damageSearchID != 0U) {
						IDamageable baseDamageable = damageable.GetBaseDamagable() ?? damageable;
						hit = (baseDamageable.TempSearchID != damageSearchID);
						baseDamageable.TempSearchID = damageSearchID;
					}
					if (hit && damageable != null) {
						damageable.BulletDamage(damage, weaponRayData.owner, weaponRayData.rayHit.point, weaponRayData.fireDir.normalized, weaponRayData.rayHit.normal, true, weaponRayData.staggerMulti, weaponRayData.precisionMulti);
					}
				}
				// limbId stays 0 unless the damageable is an enemy limb. When doDamage is false
				// and no ColliderMaterial exists, damageable stays null and the glue is static.
				int limbId = 0;
				EnemyAgent agent = GetEnemyFromDamageable(damageable, ref limbId);
				if (agent != null) {
					spawnGlue = false;
					ProjectileManager.WantToSpawnGlueOnEnemyAgent(gpId, agent, limbId, agent.Position, glueData);
				}
			}
			if (spawnGlue) {
				ProjectileManager.WantToSpawnStaticGlue(gpId, weaponRayData.rayHit.point, glueData);
			}
			return doDamage && hit;
		}

		/// <summary>
		/// Resolves a damageable to its enemy. A base damage component gives its owner directly,
		/// and a limb gives its base's owner and writes its limb ID. Anything else returns null and
		/// leaves limbID unchanged.
		/// </summary>
		public static EnemyAgent? GetEnemyFromDamageable(IDamageable? damageable, ref int limbID) {
			if (damageable == null) return null;
			Dam_EnemyDamageBase baseDmg = damageable.TryCast<Dam_EnemyDamageBase>();
			if (baseDmg == null) {
				Dam_EnemyDamageLimb limbDmg = damageable.TryCast<Dam_EnemyDamageLimb>();
				if (limbDmg != null) {
					limbID = limbDmg.m_limbID;
					baseDmg = limbDmg.m_base;
				}
			}
			return baseDmg?.Owner;
		}
    }
}
