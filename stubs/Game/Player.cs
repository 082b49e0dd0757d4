// Stand-in for the game's player classes (Player): the agents, their first-person item holder, and the
// backpacks with the gear in each slot.
using System.Collections.Generic;
using GameData;
using SNetwork;
using UnityEngine;

namespace Player
{
    public enum InventorySlot
    {
        None,
        GearStandard,
        GearSpecial,
        GearMelee,
        GearClass,
        Consumable
    }

    public class PlayerAgent : MonoBehaviour
    {
        public FirstPersonItemHolder FPItemHolder;

        public PlayerDataBlock PlayerData;
    }

    public static class PlayerManager
    {
        public static PlayerAgent m_localPlayerAgent;

        public static PlayerAgent GetLocalPlayerAgent() => m_localPlayerAgent;
    }

    public class FirstPersonItemHolder : MonoBehaviour
    {
        public bool ItemHiddenTrigger;

        public bool m_itemAnimWeightOverride;

        public float m_itemAnimWeight;

        public void SetItemAnimWeightOverrides(bool enabled, float weight)
        {
            m_itemAnimWeightOverride = enabled;
            m_itemAnimWeight = weight;
        }
    }

    public class BackpackItem
    {
        public GearIDRange GearIDRange;
    }

    public class PlayerBackpack
    {
        public readonly Dictionary<InventorySlot, BackpackItem> Slots = new();

        public bool TryGetBackpackItem(InventorySlot slot, out BackpackItem backpackItem) => Slots.TryGetValue(slot, out backpackItem);

        public bool HasGear(GearIDRange gear, InventorySlot slot) => Slots.TryGetValue(slot, out var item) && item.GearIDRange?.PlayfabItemInstanceId == gear.PlayfabItemInstanceId;
    }

    public static class PlayerBackpackManager
    {
        /// <summary>
        /// The backpacks of the other players in the lobby.
        /// </summary>
        public static readonly Dictionary<SNet_Player, PlayerBackpack> m_backpacks = new();

        public static PlayerBackpack LocalBackpack { get; } = new();

        public static bool TryGetBackpack(SNet_Player player, ref PlayerBackpack backpack)
        {
            if (player.IsLocal)
            {
                backpack = LocalBackpack;
                return true;
            }
            return m_backpacks.TryGetValue(player, out backpack);
        }

        public static void EquipLocalGear(GearIDRange gearSetup)
        {
            var slot = GameDataBlockBase<ItemDataBlock>.GetBlock(gearSetup.GetCompID(eGearComponent.BaseItem)).inventorySlot;
            LocalBackpack.Slots[slot] = new BackpackItem { GearIDRange = gearSetup };
        }

        // Ammo is not in the stand-in.
        public static void ResetLocalAmmoStorage(bool fillUp) { }

        public static void ClearLocalSlot(InventorySlot slot, bool sync, bool removeItem) => LocalBackpack.Slots.Remove(slot);
    }
}
