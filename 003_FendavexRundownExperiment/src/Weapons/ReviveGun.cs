/*
 * Custom weapon that acts on whatever the owner is aiming at when firing. A downed player is
 * revived, with its revive interaction triggered. A living scout enemy with AI is killed
 * instantly. Fire always returns true, so the normal shot still happens.
 */
using Fendavex.RundownExperiment.Utilities;
using UnityEngine;

namespace Fendavex.RundownExperiment.Weapons
{
    public class ReviveGun : CustomWeapon
    {
        public ReviveGun(PlayerWeaponInventory inventory, Gear.BulletWeapon weapon) : base(inventory, weapon)
        {
        }

        /// <summary>
        /// Casts the weapon ray from the muzzle along the camera's ray direction and returns the
        /// collider's object on a hit. On a miss it falls back to the camera's current ray object.
        /// It returns false when the weapon has no owner or when no object is found.
        /// </summary>
        private static bool GetHit(Gear.BulletWeapon weaponInstance, out GameObject obj)
        {
            Player.PlayerAgent owner = weaponInstance.Owner;
            if (owner == null)
            {
                obj = null;
                return false;
            }

            Weapon.WeaponHitData weaponHitData = new Weapon.WeaponHitData();
            weaponHitData.damageFalloff = weaponInstance.ArchetypeData.DamageFalloff;
            weaponHitData.owner = owner;
            weaponHitData.fireDir = owner.FPSCamera.CameraRayDir;
            weaponHitData.hasFireDir = true;
            weaponHitData.fireAtPos = weaponInstance.MuzzleAlign.position;

            if (Weapon.CastWeaponRay(weaponInstance.MuzzleAlign, ref weaponHitData, 0))
            {
                obj = weaponHitData.rayHit.collider.gameObject;
                return true;
            }
            else
            {
                obj = owner.FPSCamera?.CameraRayObject;
                return obj != null;
            }
        }

        public override bool Fire(bool resetRecoilSimilarity = true)
        {
            if (GetHit(BaseWeapon, out GameObject obj))
            {
                // Looks for the component on the object's children first, then its parents.
                Player.PlayerAgent playerAgent = obj == null ? null : obj.GetComponentInChildren<Player.PlayerAgent>() ?? obj.GetComponentInParent<Player.PlayerAgent>();
                if (playerAgent != null && !playerAgent.Alive)
                {
                    // Health is passed as the raw SFloat16 internal value 20.
                    playerAgent.Damage.OnRevive(new pSetHealthData
                    {
                        health = new SNetwork.SFloat16()
                        {
                            internalValue = 20
                        }
                    });
                    playerAgent.ReviveInteraction.TriggerInteractionAction();

                    return true;
                }
                // Reached only when no downed player was found. A revived player returns before
                // the scout check.
                Enemies.EnemyAgent enemyAgent = obj == null ? null : obj.GetComponentInChildren<Enemies.EnemyAgent>() ?? obj.GetComponentInParent<Enemies.EnemyAgent>();
                if (enemyAgent != null && enemyAgent.AI != null && enemyAgent.Alive && enemyAgent.IsScout)
                {
                    enemyAgent.Damage.InstantDead(true);

                    if (enemyAgent.Locomotion.CurrentStateEnum == Enemies.ES_StateEnum.Scream) // Fixes scout survey screeches
                        CellSound.SetGlobalRTPCValue(AK.GAME_PARAMETERS.SCOUT_SCREAM_DUCKING, 0f);
                }
            }
            return true;
        }
    }
}
