/*
 * After the game's own fire for the weapon with persistent ID 69, casts a ray from the camera.
 * From the hit point it chains to nearby living enemies that are in line of sight, up to a limit.
 * It then splits a fixed damage pool across every enemy in the chain, sending each share as a
 * bullet damage packet.
 */
using Agents;
using Enemies;
using Gear;
using GameData;
using Player;
using SNetwork;
using System.Collections.Generic;
using UnityEngine;

namespace Fendavex.RundownExperiment.CustomWeapons {
    public class ZapGun : CustomWeapon {
		private float floorDamage;
		private float ceilDamage;

		/// <summary>
		/// The pool of 100 is split evenly across the chain, and each share is clamped to 10–20.
		/// Three enemies get 20 each (33.3 capped), seven get 14.3, and twelve get 10 (8.3 raised).
		/// </summary>
		private float damage;
		private float maxRadius;
		private int groupLimit;
		
		public ZapGun() : base(69) {
			damage = 100;
			groupLimit = 20;
			maxRadius = 6f;
			floorDamage = 10f;
			ceilDamage = 20f;
		}

        public override void Fire(BulletWeapon weaponInstance) {
			Vector3 muzzleAlignPos = weaponInstance.Owner.FPSCamera.Position;
			ArchetypeDataBlock archetypeData = weaponInstance.ArchetypeData;
			PlayerAgent owner = weaponInstance.Owner;
			Weapon.WeaponHitData hitData = new Weapon.WeaponHitData {
				owner = owner,
				damageFalloff = archetypeData.DamageFalloff
			};
			hitData.fireDir = (weaponInstance.Owner.FPSCamera.CameraRayPos - muzzleAlignPos).normalized;
			hitData.maxRayDist = weaponInstance.MaxRayDist;
			if (Weapon.CastWeaponRay(owner.FPSCamera.transform, ref hitData, muzzleAlignPos, 0)) {
				Collider col = hitData.rayHit.collider;
				EnemyAgent? thisAgent = col.GetComponentInChildren<EnemyAgent>() ?? col.GetComponentInParent<EnemyAgent>();
				List<EnemyAgent> agents = new List<EnemyAgent>();
				List<ushort> ids = new List<ushort>();
				if (thisAgent != null) {
					agents.Add(thisAgent);
					ids.Add(thisAgent.GlobalID);
				}
				// The chain starts at the hit collider's position even when no enemy was hit
				// there.
				Vector3 position = col.transform.position;

				int limit = groupLimit;
				bool again = true;
				// Each pass searches a 6-unit sphere around the current position. It adds the
				// first living, new enemy whose line-of-sight ray hits that same enemy, then moves
				// to that enemy's eye. The loop stops when a pass adds no one or after 20
				// additions.
				while (limit > 0 && again) {
					Collider[] cols = Physics.OverlapSphere(position, maxRadius, LayerManager.MASK_BULLETWEAPON_RAY);
					again = false;
					for (int i = 0; i < cols.Length; i++) {
						Collider eCol = cols[i];
						EnemyAgent? agent = eCol.GetComponentInChildren<EnemyAgent>() ?? eCol.GetComponentInParent<EnemyAgent>();
						// An enemy already in the chain, the first one included, is not added again.
						if (agent != null && agent.Alive && !ids.Contains(agent.GlobalID)) {
							RaycastHit raycastHit;
							// If any other object blocks the 100-unit ray to the enemy's eye, that
							// enemy is dropped from this pass.
							if (Physics.Raycast(position, (agent.EyePosition - position).normalized, out raycastHit, 100f, LayerManager.MASK_BULLETWEAPON_RAY)) {
								GameObject hitObj = raycastHit.collider.gameObject;
								EnemyAgent? shotAgent = hitObj.GetComponentInChildren<EnemyAgent>() ?? hitObj.GetComponentInParent<EnemyAgent>();
								if (shotAgent != null) {
									if (shotAgent.GlobalID == agent.GlobalID) {
										again = true;

										agents.Add(agent);
										ids.Add(agent.GlobalID);
										limit--;

										position = agent.EyePosition;
										break;
									}
								}
							}
						}
					}
				}

				// Each hit's direction and local position run from the previous link in the chain,
				// starting at the player.
				Vector3 prevPos = owner.Position;
				for (int i = 0; i < agents.Count; i++) {
					EnemyAgent agent = agents[i];
					pBulletDamageData bulletDamageData = default(pBulletDamageData);
					bulletDamageData.damage.Set(Mathf.Clamp(damage / agents.Count, floorDamage, ceilDamage), agent.Damage.HealthMax);
					bulletDamageData.staggerMulti.Set(2f, 10f);
					bulletDamageData.source.Set(owner);
					bulletDamageData.localPosition.Set(prevPos - agent.Position, 10f);
					bulletDamageData.direction.Value = (prevPos - agent.Position).normalized;
					bulletDamageData.limbID = 0;

					agent.TryPostSound(AK.EVENTS.WELD_SPARK);

					GuiManager.CrosshairLayer.ShowHitIndicator(agent.Position, false, false, false);
					// A client sends the packet to the master, while the master sends it on the
					// channel. Damage is also applied locally when SendLocally allows it.
					if (agent.Damage.SendPacket()) {
						if (SNet.IsMaster)
							agent.Damage.m_bulletDamagePacket.Send(bulletDamageData, SNetwork.SNet_ChannelType.GameNonCritical);
						else agent.Damage.m_bulletDamagePacket.Send(bulletDamageData, SNetwork.SNet_ChannelType.GameNonCritical, SNet.Master);
					}
					if (agent.Damage.SendLocally())
						agent.Damage.ReceiveBulletDamage(bulletDamageData);

					prevPos = agent.Position;
				}

			}
        }
    }
}
