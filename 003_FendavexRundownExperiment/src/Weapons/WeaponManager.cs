/*
 * Static registry with two maps: archetype IDs to CustomWeapon types, and player global IDs to
 * PlayerWeaponInventory instances. The static constructor registers ZapGun under 18 and GatlingGun
 * under 21. The Internal_Invoke entry points take a game weapon, find or lazily create its owner's
 * inventory, and forward the call. Internal_OnCreate destroys and replaces any existing inventory
 * for the player. Internal_OnDestroy only destroys the weapon instances and leaves the inventory
 * entry in place.
 */
using Fendavex.RundownExperiment.Utilities;
using SNetwork;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fendavex.RundownExperiment.Weapons
{
    public static class WeaponManager
    {
        private static Dictionary<uint, Type> weaponTypes;
        private static Dictionary<ushort, PlayerWeaponInventory> playerInventories;

        static WeaponManager()
        {
            weaponTypes = new Dictionary<uint, Type>();
            playerInventories = new Dictionary<ushort, PlayerWeaponInventory>();

            RegisterWeapon<ZapGun>(18);

            RegisterWeapon<GatlingGun>(21);
        }

        /// <summary>
        /// The first registration for an ID wins. A later call with the same ID is ignored without
        /// a log message.
        /// </summary>
        public static void RegisterWeapon<T>(uint archetypeID) where T : CustomWeapon
        {
            if (!weaponTypes.ContainsKey(archetypeID))
            {
                Utilities.Log.Message($"WeaponManager: Registered weapon with id: {archetypeID}");
                weaponTypes.Add(archetypeID, typeof(T));
            }
        }

        public static bool TryGetCustomWeaponType(uint archetypeID, out Type weaponType)
        {
            return weaponTypes.TryGetValue(archetypeID, out weaponType);
        }

        /// <summary>
        /// The old inventory's weapons get OnDestroy before the entry is replaced, so a re-created
        /// player starts with no instances.
        /// </summary>
        internal static void Internal_OnCreate(Player.PlayerAgent player)
        {
            if (playerInventories.TryGetValue(player.GlobalID, out var inventory))
            {
                inventory.Internal_OnDestroy();
                playerInventories.Remove(player.GlobalID);
            }
            var newInventory = new PlayerWeaponInventory(player);
            playerInventories.Add(player.GlobalID, newInventory);
        }

        /// <summary>
        /// The emptied inventory stays in the dictionary and is reused by later calls for the same
        /// player.
        /// </summary>
        internal static void Internal_OnDestroy(Player.PlayerAgent player)
        {
            if (playerInventories.TryGetValue(player.GlobalID, out var inventory))
            {
                inventory.Internal_OnDestroy();
                
            }
        }

        /// <summary>
        /// Creates the owner's inventory on first use so the hook can be forwarded even if
        /// Internal_OnCreate was never called for this player.
        /// </summary>
        internal static bool Internal_InvokeOnWieldPrefix(Gear.BulletWeapon weapon)
        {
            Player.PlayerAgent player = weapon.Owner;
            if (!playerInventories.TryGetValue(player.GlobalID, out var inventory))
            {
                inventory = new PlayerWeaponInventory(player);
                playerInventories.Add(player.GlobalID, inventory);
            }
            return inventory.Internal_InvokeOnWieldPrefix(weapon);
        }

        internal static void Internal_InvokeOnWieldPostfix(Gear.BulletWeapon weapon)
        {
            Player.PlayerAgent player = weapon.Owner;
            if (!playerInventories.TryGetValue(player.GlobalID, out var inventory))
            {
                inventory = new PlayerWeaponInventory(player);
                playerInventories.Add(player.GlobalID, inventory);
            }
            inventory.Internal_InvokeOnWieldPostfix(weapon);
        }

        internal static bool Internal_InvokeOnUnWieldPrefix(Gear.BulletWeapon weapon)
        {
            // A null weapon or owner skips all custom handling, and the prefix returns true so the
            // original method runs.
            if (weapon != null && weapon.Owner != null)
            {
                Player.PlayerAgent player = weapon.Owner;
                if (!playerInventories.TryGetValue(player.GlobalID, out var inventory) || inventory == null)
                {
                    inventory = new PlayerWeaponInventory(player);
                    playerInventories.Add(player.GlobalID, inventory);
                }
                return inventory.Internal_InvokeOnUnWieldPrefix(weapon);
            }
            else return true;
        }

        /// <summary>
        /// Same lookup as the unwield prefix. Nothing happens when the weapon or its owner is null.
        /// </summary>
        internal static void Internal_InvokeOnUnWieldPostfix(Gear.BulletWeapon weapon)
        {
            if (weapon != null && weapon.Owner != null)
            {
                Player.PlayerAgent player = weapon.Owner;
                if (!playerInventories.TryGetValue(player.GlobalID, out var inventory) || inventory == null)
                {
                    inventory = new PlayerWeaponInventory(player);
                    playerInventories.Add(player.GlobalID, inventory);
                }
                inventory.Internal_InvokeOnUnWieldPostfix(weapon);
            }
        }

        internal static bool Internal_InvokeFirePrefix(Gear.BulletWeapon weapon, bool resetRecoilSimilarity)
        {
            Player.PlayerAgent player = weapon.Owner;
            if (!playerInventories.TryGetValue(player.GlobalID, out var inventory))
            {
                inventory = new PlayerWeaponInventory(player);
                playerInventories.Add(player.GlobalID, inventory);
            }
            return inventory.Internal_InvokeFirePrefix(weapon, resetRecoilSimilarity);
        }

        internal static void Internal_InvokeFirePostfix(Gear.BulletWeapon weapon, bool resetRecoilSimilarity)
        {
            Player.PlayerAgent player = weapon.Owner;
            if (!playerInventories.TryGetValue(player.GlobalID, out var inventory))
            {
                inventory = new PlayerWeaponInventory(player);
                playerInventories.Add(player.GlobalID, inventory);
            }
            inventory.Internal_InvokeFirePostfix(weapon, resetRecoilSimilarity);
        }


    }
}
