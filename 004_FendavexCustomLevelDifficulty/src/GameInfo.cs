/*
 * Holds the current tier, expedition index and loaded difficulty rules, and decides from them
 * whether a gear instance is banned for the local player. The Harmony patches use
 * IsGearBannedForLevel to filter gear lists and to block or replace equips. RemoveBannedGear walks
 * the four gear slots and swaps any banned equipped item for the first allowed item in that slot.
 * Tier and ExpeditionIndex must be set before checks run, and the listener sets them before it
 * calls RemoveBannedGear.
 */
using Fendavex.CustomLevelDifficulty.Data;
using Gear;
using GameData;
using Player;
using SNetwork;
using System;
using System.Collections.Generic;

namespace Fendavex.CustomLevelDifficulty;

public static class GameInfo
{
    /// <summary>
    /// Set by ExpeditionChangeListener while a level generates, and compared against each
    /// restriction's Tier and ExpeditionIndex.
    /// </summary>
    public static eRundownTier Tier { get; set; }
    public static int ExpeditionIndex { get; set; }
    /// <summary>
    /// Replaced at startup with either an empty instance or the deserialized JSON file; while null,
    /// every gear check reports not banned.
    /// </summary>
    public static DifficultyData DifficultyData { get; set; }

    /// <summary>
    /// Entries are scanned in list order, and only enabled entries whose PlayfabInstanceID matches
    /// the argument are evaluated. In blacklist mode, a match on the current level bans outright;
    /// otherwise whitelist entries for the level can still impose limits, and the scan moves on to
    /// the next entry. In whitelist mode, the first entry for the current level decides: a limit
    /// may ban, or else the gear is allowed, and no entry for the level means banned. If no
    /// restriction matches, the gear is allowed.
    /// </summary>
    public static bool IsGearBannedForLevel(string gearPlayfabInstanceID)
    {
        if (DifficultyData == null) { return false; }

        var weaponRestrictions = DifficultyData.WeaponRestrictions;
        for (int i = 0; i < weaponRestrictions.Count; ++i)
        {
            var gear = weaponRestrictions[i];
            // Entries whose JSON omits internalEnabled deserialize as false and are skipped.
            if (!gear.internalEnabled) { continue; }
            // The compared ID is the string built from OfflineDataPersistentID; for example, 5
            // gives "OfflineGear_ID_5".
            if (gear.PlayfabInstanceID != gearPlayfabInstanceID) { continue; }

            if (gear.UseBlacklist)
            {
                // Check if the gear is banned for this level
                for (int j = 0; gear.BlacklistedLevels != null && j < gear.BlacklistedLevels.Count; ++j)
                {
                    var bannedGearLevel = gear.BlacklistedLevels[j];
                    // A blacklisted level bans only when both tier and expedition index match.
                    if (bannedGearLevel.Tier != Tier) { continue; }
                    if (bannedGearLevel.ExpeditionIndex != ExpeditionIndex) { continue; }

                    Console.WriteLine($"> {gear.name} is blacklisted");

                    return true;
                }

                // Check restrictions if any level is restricted
                var lobby = SNet.Lobby;
                // Per-level limits only apply while in a lobby, because they depend on the other
                // players' backpacks.
                if (lobby != null)
                {
                    GearIDRange gearIDRange = null;
                    if (Gear.GearManager.TryGetGear(gearPlayfabInstanceID, ref gearIDRange))
                    {
                        Console.WriteLine("> Found SNET lobby and gear");

                        var itemData = GameData.GameDataBlockBase<ItemDataBlock>.GetBlock(gearIDRange.GetCompID(eGearComponent.BaseItem));
                        // Without item data the slot is unknown, so this continue moves on to the
                        // next restriction entry and skips the per-level limits for this one.
                        if (itemData == null) { continue; }

                        // A null whitelist is treated as empty, so no per-level limits apply to
                        // this gear.
                        var weaponWhitelists = gear.WhitelistedLevels == null ? new List<SpecificWeaponLevelData>() : gear.WhitelistedLevels;
                        for (int j = 0; j < weaponWhitelists.Count; ++j)
                        {
                            var weaponWhiteListLevel = weaponWhitelists[j];
                            if (weaponWhiteListLevel.Tier != Tier) { continue; }
                            if (weaponWhiteListLevel.ExpeditionIndex != ExpeditionIndex) { continue; }

                            // See if this is restricted for this level
                            if (weaponWhiteListLevel.MaxInstances > 0)
                            {
                                // Counts other players carrying this gear in its slot; the local
                                // player is skipped, so the limit covers only the others. Example:
                                // with MaxInstances 2, two other players holding it gives 2 >= 2,
                                // so it is banned; with one holder it stays allowed.
                                int currentEquips = 0;
                                for (int k = 0; k < lobby.Players.Count; ++k)
                                {
                                    var player = lobby.Players[k];
                                    if (player == null) { continue; }
                                    if (player.IsLocal) { continue; }
                                    PlayerBackpack backpack = null;
                                    // Players without a backpack yet are not counted.
                                    if (!PlayerBackpackManager.TryGetBackpack(player, ref backpack)) { continue; }

                                    if (backpack.HasGear(gearIDRange, itemData.inventorySlot)) { ++currentEquips; }
                                }

                                if (currentEquips >= weaponWhiteListLevel.MaxInstances)
                                {
                                    Console.WriteLine($"> Blacklisting {gear.name} because greater than max instances");
                                    return true;
                                }
                            }

                            // See if this is restricted for specific characters
                            if (weaponWhiteListLevel.CharacterRestrictions != null && weaponWhiteListLevel.CharacterRestrictions.Count > 0)
                            {
                                // Only an entry that names the local player's character index with
                                // Enabled false bans the gear; indices not listed are allowed.
                                var localPlayer = SNet.LocalPlayer;
                                if (localPlayer != null)
                                {
                                    Console.WriteLine($"> Using Slot Restrictions (Player slot index: {localPlayer.CharacterIndex})");

                                    // For each restriction
                                    for (int k = 0; k < weaponWhiteListLevel.CharacterRestrictions.Count; ++k)
                                    {
                                        var characterRestrictions = weaponWhiteListLevel.CharacterRestrictions[k];
                                        // If the character index matches but this isn't allowed for this character
                                        if (characterRestrictions.CharacterIndex == localPlayer.CharacterIndex && !characterRestrictions.Enabled)
                                        {
                                            Console.WriteLine($"> Blacklisting {gear.name} because not allowed for slot");
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // In whitelist mode the loop returns at the first entry matching the current tier
                // and expedition, so later entries for the same level are never read.
                for (int j = 0; gear.WhitelistedLevels != null && j < gear.WhitelistedLevels.Count; ++j)
                {
                    var wlGear = gear.WhitelistedLevels[j];
                    if (wlGear.Tier != Tier) { continue; }
                    if (wlGear.ExpeditionIndex != ExpeditionIndex) { continue; }

                    var lobby = SNet.Lobby;
                    // Outside a lobby, or when the gear or its item data cannot be found, the
                    // limits are skipped and the gear counts as whitelisted.
                    if (lobby != null)
                    {
                        GearIDRange gearIDRange = null;
                        if (Gear.GearManager.TryGetGear(gearPlayfabInstanceID, ref gearIDRange))
                        {
                            var itemData = GameData.GameDataBlockBase<ItemDataBlock>.GetBlock(gearIDRange.GetCompID(eGearComponent.BaseItem));
                            if (itemData != null)
                            {
                                // See if this is restricted for this level
                                if (wlGear.MaxInstances > 0)
                                {
                                    // Same count as in blacklist mode: only other players'
                                    // backpacks holding this gear in its slot count against
                                    // MaxInstances, and 0 means no limit.
                                    int currentEquips = 0;
                                    for (int k = 0; k < lobby.Players.Count; ++k)
                                    {
                                        var player = lobby.Players[k];
                                        if (player == null) { continue; }
                                        if (player.IsLocal) { continue; }
                                        PlayerBackpack backpack = null;
                                        if (!PlayerBackpackManager.TryGetBackpack(player, ref backpack)) { continue; }

                                        if (backpack.HasGear(gearIDRange, itemData.inventorySlot)) { ++currentEquips; }
                                    }

                                    if (currentEquips >= wlGear.MaxInstances)
                                    {
                                        Console.WriteLine($"> Blacklisting {gear.name} because greater than max instances");
                                        return true;
                                    }
                                }

                                // See if this is restricted for specific characters
                                if (wlGear.CharacterRestrictions != null && wlGear.CharacterRestrictions.Count > 0)
                                {
                                    var localPlayer = SNet.LocalPlayer;
                                    if (localPlayer != null)
                                    {
                                        // For each restriction
                                        for (int k = 0; k < wlGear.CharacterRestrictions.Count; ++k)
                                        {
                                            var characterRestrictions = wlGear.CharacterRestrictions[k];
                                            // If the character index matches but this isn't allowed for this character
                                            if (characterRestrictions.CharacterIndex == localPlayer.CharacterIndex && !characterRestrictions.Enabled)
                                            {
                                                Console.WriteLine($"> Blacklisting {gear.name} because not allowed for slot");
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    Console.WriteLine($"> {gear.name} is whitelisted");
                    // Not banned
                    return false;
                }

                // Not whitelisted
                Console.WriteLine($"> {gear.name} not in whitelist (blacklisted)");
                // Reached when no whitelist entry matches the current level, which includes a null
                // or empty whitelist.
                return true;
            }
        }

        // No enabled restriction banned it, which includes an empty restriction list.
        return false;
    }

    /// <summary>
    /// If nothing is equipped in the given slot, or the equipped item is allowed, nothing changes.
    /// </summary>
    private static void RemoveBannedGearFromSlot(PlayerBackpack pack, InventorySlot slot)
    {
        // If the currently equipped weapon is banned
        if (pack.TryGetBackpackItem(slot, out var equippedItem))
        {
            if (IsGearBannedForLevel(equippedItem.GearIDRange.PlayfabItemInstanceId))
            {
                // Get all weapons for slot
                var allGear = Gear.GearManager.GetAllGearForSlot(slot);
                // Loop
                for (int i = 0; i < allGear.Length; ++i)
                {
                    // If current loop index isnt banned

                    var gear = allGear[i];
                    if (!IsGearBannedForLevel(gear.PlayfabItemInstanceId))
                    {
                        // Equip
                        PlayerBackpackManager.ResetLocalAmmoStorage(false);
                        PlayerBackpackManager.EquipLocalGear(gear);
                        Gear.GearManager.RegisterGearInSlotAsEquipped(gear.PlayfabItemInstanceId, slot);

                        // Only the first allowed item is used; if none is found, the banned item
                        // stays equipped.
                        break;
                    }

                    // If all lead to banned gear, you get punished. FUnny lol
                }
            }
        }
    }

    /// <summary>
    /// Called from the listener when the expedition changes and from the lobby-entry hook; slots
    /// are handled in the order standard, special, melee, class.
    /// </summary>
    public static void RemoveBannedGear()
    {
        var pack = PlayerBackpackManager.LocalBackpack;

        RemoveBannedGearFromSlot(pack, InventorySlot.GearStandard);
        RemoveBannedGearFromSlot(pack, InventorySlot.GearSpecial);
        RemoveBannedGearFromSlot(pack, InventorySlot.GearMelee);
        RemoveBannedGearFromSlot(pack, InventorySlot.GearClass);
    }
}
