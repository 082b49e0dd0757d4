/*
 * Abstract base for custom behaviour attached to one game bullet weapon. The constructor stores
 * the inventory and the weapon, records the archetype ID (0 when archetype data is missing), and
 * sorts the weapon into a BaseWeaponType by trying casts. PlayerWeaponInventory calls the virtual
 * prefix and postfix hooks around wield, unwield and fire. The prefixes return true to let the
 * original method run.
 */
using Fendavex.RundownExperiment.Patches;

namespace Fendavex.RundownExperiment.Weapons
{
    public abstract class CustomWeapon
    {
        public uint ArchetypeID => m_archetypeID;
        public BaseWeaponType BaseType => m_baseType;
        public Gear.BulletWeapon BaseWeapon => m_weapon;
        public PlayerWeaponInventory Inventory => m_inventory;
        /// <summary>
        /// Read through the inventory each time, so it always reports the inventory's owner.
        /// </summary>
        public Player.PlayerAgent Owner => m_inventory.Owner;

        private readonly PlayerWeaponInventory m_inventory;
        private readonly Gear.BulletWeapon m_weapon;
        private readonly BaseWeaponType m_baseType;
        private readonly uint m_archetypeID;

        public CustomWeapon(PlayerWeaponInventory inventory, Gear.BulletWeapon weapon)
        {
            // Falls back to 0, the same fallback the inventory uses when it looks up instances by
            // archetype ID.
            m_archetypeID = weapon.ArchetypeData?.persistentID ?? 0;

            // The synced check comes first. Within each branch the rifle cast is tried before the
            // shotgun cast, and the plain bullet type is the fallback. For example, a synced
            // shotgun gives ShotgunSynced.
            if (weapon.TryCast<Gear.BulletWeaponSynced>() != null)
            {
                if (weapon.TryCast<Gear.RifleWeaponSynced>() != null)
                {
                    m_baseType = BaseWeaponType.RifleWeaponSynced;
                }
                else if (weapon.TryCast<Gear.ShotgunSynced>() != null)  
                {
                    m_baseType = BaseWeaponType.ShotgunSynced;
                }
                else
                {
                    m_baseType = BaseWeaponType.BulletWeaponSynced;
                }
            }
            else
            {
                if (weapon.TryCast<Gear.RifleWeapon>() != null)
                {
                    m_baseType = BaseWeaponType.RifleWeaponLocal;
                }
                else if (weapon.TryCast<Gear.Shotgun>() != null)
                {
                    m_baseType = BaseWeaponType.ShotgunLocal;
                }
                else
                {
                    m_baseType = BaseWeaponType.BulletWeaponLocal;
                }

            }

            m_inventory = inventory;
            m_weapon = weapon;
        }

        /// <summary>
        /// The only hook that must be implemented. Its result becomes the fire prefix's return
        /// value.
        /// </summary>
        public abstract bool Fire(bool resetRecoilSimilarity = true);

        public virtual void PostFire(bool resetRecoilSimilarity = true) { }

        public virtual void OnDestroy() { }

        // Prefixes default to true, meaning original function will invoke

        public virtual bool OnWield() => true;

        public virtual void PostOnWield() { }

        public virtual bool OnUnWield() => true;

        public virtual void PostOnUnWield() { }

        /// <summary>
        /// Nothing in the shown inventory code calls these start and stop firing hooks.
        /// </summary>
        [System.Obsolete("Don't use as it's not used because patching BulletWeapon.OnStartFiring crashes GTFO")]
        public virtual bool OnStartFiring() => true;

        [System.Obsolete("Don't use as it's not used because patching BulletWeapon.OnStartFiring crashes GTFO")]
        public virtual void PostOnStartFiring() { }

        [System.Obsolete("Don't use as it's not used because patching BulletWeapon.OnStopFiring crashes GTFO")]
        public virtual bool OnStopFiring() => true;

        [System.Obsolete("Don't use as it's not used because patching BulletWeapon.OnStopFiring crashes GTFO")]
        public virtual void PostOnStopFiring() { }
    }
}
