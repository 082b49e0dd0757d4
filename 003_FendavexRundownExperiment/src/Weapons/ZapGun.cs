/*
 * Custom weapon that adds a chained shock to shotgun-based shots. On fire it applies a booster
 * effect to the owner and casts a ray from the camera. From the hit collider it then hops to
 * nearby living enemies that are in line of sight, and finally deals split damage to every enemy
 * in the chain. Damage packets go to all peers when this client is master and to the master
 * otherwise, and are also applied locally when the damage component allows it. Fire returns true,
 * so the original shot still fires.
 */
using Fendavex.RundownExperiment.Utilities;
using SNetwork;
using System.Collections.Generic;
using UnityEngine;

namespace Fendavex.RundownExperiment.Weapons
{
    public class ZapGun : CustomWeapon
    {
        public struct Config
        {
            public float damageDistribution;
            public int groupLimit;
            public float maxRadius;
            public float damageFloor;
            public float damageCeil;
        }

        Config m_config;

        public ZapGun(PlayerWeaponInventory inventory, Gear.BulletWeapon weapon) : base(inventory, weapon)
        {
            m_config = new Config
            {
                damageDistribution = 100f,
                groupLimit = 20,
                maxRadius = 4,
                damageFloor = 10,
                damageCeil = 20
            };
        }

        public override bool Fire(bool resetRecoilSimilarity = true)
        {
            // For now, apply shock boost only when shooting from shotgun
            if ((BaseType & BaseWeaponType.ShotgunFlag) > 0)
            {
                BoosterImplants.BoosterImplantManager.ApplyEffect(Owner, BoosterImplants.BoosterEffect.Overdrive_I, 3.5f);

                Vector3 fireFrom = Owner.FPSCamera.Position;
                Player.PlayerAgent owner = Owner;
                Weapon.WeaponHitData hitData = new Weapon.WeaponHitData();
                // Both falloff values are set to the weapon's maximum ray distance.
                hitData.damageFalloff = new Vector2(BaseWeapon.MaxRayDist, BaseWeapon.MaxRayDist);
                hitData.hasFireDir = true;

                hitData.owner = owner;
                // Aims from the camera position toward the camera's current ray position.
                hitData.fireDir = (owner.FPSCamera.CameraRayPos - fireFrom).normalized;
                hitData.maxRayDist = BaseWeapon.MaxRayDist;

                if (Weapon.CastWeaponRay(owner.FPSCamera.transform, ref hitData, fireFrom))
                {
                    Collider collider = hitData.rayHit.collider;

                    // firstHit can be null, for example when the ray hits scenery. The chain still
                    // starts from that collider's position.
                    Enemies.EnemyAgent firstHit = collider.GetComponentInChildren<Enemies.EnemyAgent>() ?? collider.GetComponentInParent<Enemies.EnemyAgent>();
                    List<Enemies.EnemyAgent> hitEnemies = new List<Enemies.EnemyAgent>();
                    List<ushort> hitEnemyIDs = new List<ushort>();

                    if (firstHit != null)
                    {
                        hitEnemies.Add(firstHit);
                        hitEnemyIDs.Add(firstHit.GlobalID);
                    }

                    Vector3 sphereOrigo = collider.transform.position;

                    int groupCount = m_config.groupLimit;
                    bool found = true;
                    // Each pass takes one overlap sphere around the current origin and adds at
                    // most one new enemy. The loop stops when a pass finds none or when groupLimit
                    // hops are used up. With groupLimit 20, the chain holds at most 21 enemies,
                    // counting the first hit.
                    while (groupCount > 0 && found)
                    {
                        Collider[] result = Physics.OverlapSphere(sphereOrigo, m_config.maxRadius, LayerManager.MASK_BULLETWEAPON_RAY);

                        found = false;
                        for (int i = 0; i < result.Length; i++)
                        {
                            Collider potentialEnemy = result[i];
                            Enemies.EnemyAgent enemyAgent = potentialEnemy.GetComponentInChildren<Enemies.EnemyAgent>() ?? potentialEnemy.GetComponentInParent<Enemies.EnemyAgent>();

                            // An enemy already in the chain, the first hit included, is not picked
                            // again.
                            if (enemyAgent != null && enemyAgent.Alive && !hitEnemyIDs.Contains(enemyAgent.GlobalID))
                            {
                                // Line-of-sight check: the ray toward the candidate's eyes must
                                // hit that same enemy first.
                                if (Physics.Raycast(sphereOrigo, (enemyAgent.EyePosition - sphereOrigo).normalized, out RaycastHit raycastHit, 100f, LayerManager.MASK_BULLETWEAPON_RAY))
                                {
                                    GameObject gameObject = raycastHit.collider.gameObject;
                                    Enemies.EnemyAgent hitEnemy = gameObject.GetComponentInChildren<Enemies.EnemyAgent>() ?? gameObject.GetComponentInParent<Enemies.EnemyAgent>();

                                    if (hitEnemy && hitEnemy.GlobalID == enemyAgent.GlobalID)
                                    {
                                        found = true;
                                        hitEnemies.Add(enemyAgent);
                                        hitEnemyIDs.Add(enemyAgent.GlobalID);
                                        groupCount--;
                                        // The next sphere is centred on the enemy just added, so
                                        // the chain moves outward one enemy at a time.
                                        sphereOrigo = enemyAgent.EyePosition;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    Vector3 position = owner.Position;
                    // Splits 100 damage across the chain, clamped between 10 and 20 per enemy. One
                    // enemy gets 20, 8 enemies get 12.5 each, and 12 enemies get 10 each. With no
                    // enemies the float division yields infinity, but the loop below then does
                    // nothing.
                    float damage = Mathf.Clamp(m_config.damageDistribution / hitEnemies.Count, m_config.damageFloor, m_config.damageCeil);
                    for (int i = 0; i < hitEnemies.Count; i++)
                    {
                        Enemies.EnemyAgent enemyAgent = hitEnemies[i];
                        pBulletDamageData data = default;
                        data.damage.Set(damage, enemyAgent.Damage.HealthMax);
                        data.source.Set(owner);
                        // Position and direction are measured from the previous link: the owner
                        // for the first enemy, then each earlier enemy in turn.
                        data.localPosition.Set(position - enemyAgent.Position, 10f);
                        data.direction.Value = (position - enemyAgent.Position).normalized;
                        data.limbID = 0;
                        enemyAgent.TryPostSound(AK.EVENTS.WELD_SPARK);
                        GuiManager.CrosshairLayer.ShowHitIndicator(enemyAgent.Position, false, false, false);
                        // Master sends the packet on the non-critical channel to everyone, and
                        // clients send it only to the master.
                        if (enemyAgent.Damage.SendPacket())
                        {
                            if (SNet.IsMaster)
                            {
                                enemyAgent.Damage.m_bulletDamagePacket.Send(data, SNet_ChannelType.GameNonCritical);
                            }
                            else
                            {
                                enemyAgent.Damage.m_bulletDamagePacket.Send(data, SNet_ChannelType.GameNonCritical, SNet.Master);
                            }
                        }
                        if (enemyAgent.Damage.SendLocally())
                            enemyAgent.Damage.ReceiveBulletDamage(data);

                        // Becomes the origin for the next enemy's position and direction.
                        position = enemyAgent.Position;
                    }
                }
            }
            return true;
        }
    }
}
