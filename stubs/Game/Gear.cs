// Stand-in for the game's gear (global namespace, Gear): gear ID ranges, the gear available per inventory
// slot, the gear registered as equipped and the favourites.
using System.Collections.Generic;
using Player;
using UnhollowerBaseLib;

public enum eGearComponent
{
    BaseItem
}

public class GearIDRange
{
    public string PlayfabItemInstanceId;

    public string PlayfabItemId;

    public string PublicGearName;

    public readonly uint[] m_comps = new uint[1];

    public uint GetCompID(eGearComponent comp) => m_comps[(int)comp];
}

namespace Gear
{
    public class GearFavoritesData
    {
        public string LastEquipped_Standard;

        public string LastEquipped_Special;

        public string LastEquipped_Class;

        public string LastEquipped_Melee;
    }

    public class GearManager
    {
        /// <summary>
        /// The gear the game offers for each slot.
        /// </summary>
        public static readonly Dictionary<InventorySlot, List<GearIDRange>> m_gearPerSlot = new();

        public static readonly Dictionary<InventorySlot, string> m_equippedPerSlot = new();

        public static GearFavoritesData FavoritesData = new();

        public static Il2CppReferenceArray<GearIDRange> GetAllGearForSlot(InventorySlot slot) => m_gearPerSlot.TryGetValue(slot, out var gear) ? gear.ToArray() : new GearIDRange[0];

        public static bool TryGetGear(string playfabItemInstanceId, ref GearIDRange gear)
        {
            foreach (var slotGear in m_gearPerSlot.Values)
            {
                var found = slotGear.Find(g => g.PlayfabItemInstanceId == playfabItemInstanceId);
                if (found != null)
                {
                    gear = found;
                    return true;
                }
            }
            return false;
        }

        public static void RegisterGearInSlotAsEquipped(string itemInstanceKey, InventorySlot slot) => m_equippedPerSlot[slot] = itemInstanceKey;

        // Writing the favourites to disk is not in the stand-in.
        public static void SaveFavoritesData() { }
    }
}
