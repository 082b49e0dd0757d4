// Stand-in for the game's player classes (Player): the agent, its first-person item holder and the local
// backpack's slots.
using System.Collections.Generic;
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

    public class BackpackItem { }

    public class PlayerBackpack
    {
        public readonly Dictionary<InventorySlot, BackpackItem> Slots = new();

        public bool TryGetBackpackItem(InventorySlot slot, out BackpackItem backpackItem) => Slots.TryGetValue(slot, out backpackItem);
    }

    public static class PlayerBackpackManager
    {
        public static PlayerBackpack LocalBackpack { get; } = new();

        public static void ClearLocalSlot(InventorySlot slot, bool sync, bool removeItem) => LocalBackpack.Slots.Remove(slot);
    }
}
