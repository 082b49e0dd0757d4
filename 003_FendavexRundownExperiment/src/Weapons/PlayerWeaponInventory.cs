/*
 * Per-player collection of CustomWeapon instances, matched by archetype ID. Each Internal_Invoke
 * method asks WeaponManager for the custom type registered under the weapon's archetype ID (0 when
 * archetype data is null). It then gets or creates the instance and forwards the hook. Prefixes
 * return the instance's result, or true when there is no custom type or no instance, so the
 * original game method runs. Internal_OnDestroy notifies every instance and empties the list.
 */
using Fendavex.RundownExperiment.Utilities;
using SNetwork;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Fendavex.RundownExperiment.Weapons
{
    public class PlayerWeaponInventory
    {
        public Player.PlayerAgent Owner => m_owner;

        private readonly Player.PlayerAgent m_owner;
        private List<CustomWeapon> m_weapons;

        public PlayerWeaponInventory(Player.PlayerAgent owner)
        {
            m_owner = owner;
            m_weapons = new List<CustomWeapon>();
        }

        /// <summary>
        /// Returns the first stored instance whose archetype ID matches, whatever weaponType is
        /// passed. If none matches, it builds one through a public constructor taking
        /// (PlayerWeaponInventory, BulletWeapon) and stores it. It returns null when weaponType is
        /// not a concrete CustomWeapon or lacks that constructor, and nothing is stored in that
        /// case.
        /// </summary>
        public CustomWeapon GetOrAddWeapon(Gear.BulletWeapon weapon, Type weaponType)
        {
            // BulletWeapon.ArchetypeData is null before OnSpawn is invoked,
            // and sometimes this function is invoked before that... so fallback to 0
            uint archeID = weapon.ArchetypeData?.persistentID ?? 0u;

            for (int i = 0; i < m_weapons.Count; i++)
            {
                CustomWeapon weaponInstance = m_weapons[i];
                if (weaponInstance.ArchetypeID == archeID)
                    return weaponInstance;
            }

            if (typeof(CustomWeapon).IsAssignableFrom(weaponType) && !weaponType.IsAbstract)
            {
                var weaponConstructor = weaponType.GetConstructor(new Type[] { typeof(PlayerWeaponInventory), typeof(Gear.BulletWeapon) });
                if (weaponConstructor != null)
                {
                    CustomWeapon weaponInstance = (CustomWeapon)weaponConstructor.Invoke(new object[] { this, weapon });
                    m_weapons.Add(weaponInstance);
                    return weaponInstance;
                }
            }

            return null;
        }

        /// <summary>
        /// Each instance gets OnDestroy before the list is cleared, so later hooks will construct
        /// new instances.
        /// </summary>
        internal void Internal_OnDestroy()
        {
            for (int i = 0; i < m_weapons.Count; i++)
            {
                m_weapons[i].OnDestroy();
            }
            m_weapons.Clear();
        }

        /// <summary>
        /// Prefix results decide whether the original method runs, and true is the pass-through
        /// default.
        /// </summary>
        internal bool Internal_InvokeOnWieldPrefix(Gear.BulletWeapon weapon)
        {
            if (WeaponManager.TryGetCustomWeaponType(weapon.ArchetypeData?.persistentID ?? 0u, out var weaponType))
            {
                CustomWeapon weaponInstance = GetOrAddWeapon(weapon, weaponType);
                if (weaponInstance != null)
                {
                    return weaponInstance.OnWield();
                }
            }
            return true;
        }

        internal void Internal_InvokeOnWieldPostfix(Gear.BulletWeapon weapon)
        {
            if (WeaponManager.TryGetCustomWeaponType(weapon.ArchetypeData?.persistentID ?? 0u, out var weaponType))
            {
                CustomWeapon weaponInstance = GetOrAddWeapon(weapon, weaponType);
                if (weaponInstance != null)
                {
                    weaponInstance.PostOnWield();
                }
            }
        }

        internal bool Internal_InvokeOnUnWieldPrefix(Gear.BulletWeapon weapon)
        {
            if (WeaponManager.TryGetCustomWeaponType(weapon.ArchetypeData?.persistentID ?? 0u, out var weaponType))
            {
                CustomWeapon weaponInstance = GetOrAddWeapon(weapon, weaponType);
                if (weaponInstance != null)
                {
                    return weaponInstance.OnUnWield();
                }
            }
            return true;
        }

        internal void Internal_InvokeOnUnWieldPostfix(Gear.BulletWeapon weapon)
        {
            if (WeaponManager.TryGetCustomWeaponType(weapon.ArchetypeData?.persistentID ?? 0u, out var weaponType))
            {
                CustomWeapon weaponInstance = GetOrAddWeapon(weapon, weaponType);
                if (weaponInstance != null)
                {
                    weaponInstance.PostOnUnWield();
                }
            }
        }

        internal bool Internal_InvokeFirePrefix(Gear.BulletWeapon weapon, bool resetRecoilSimilarity)
        {
            if (WeaponManager.TryGetCustomWeaponType(weapon.ArchetypeData?.persistentID ?? 0u, out var weaponType))
            {
                CustomWeapon weaponInstance = GetOrAddWeapon(weapon, weaponType);
                if (weaponInstance != null)
                {
                    return weaponInstance.Fire(resetRecoilSimilarity);
                }
            }
            return true;
        }

        /// <summary>
        /// Postfixes have no return value, so a missing instance simply means nothing happens.
        /// </summary>
        internal void Internal_InvokeFirePostfix(Gear.BulletWeapon weapon, bool resetRecoilSimilarity)
        {
            if (WeaponManager.TryGetCustomWeaponType(weapon.ArchetypeData?.persistentID ?? 0u, out var weaponType))
            {
                CustomWeapon weaponInstance = GetOrAddWeapon(weapon, weaponType);
                if (weaponInstance != null)
                {
                    weaponInstance.PostFire(resetRecoilSimilarity);
                }
            }
        }
    }
}
