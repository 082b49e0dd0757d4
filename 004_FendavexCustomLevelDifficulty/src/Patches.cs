/*
 * Harmony patches that enforce the difficulty rules. They load the JSON rules at startup, filter
 * banned gear out of slot lists, block or replace banned equips, strip banned gear when the local
 * player joins a lobby, and apply player health overrides when a level starts. Every gear decision
 * goes through GameInfo.IsGearBannedForLevel, so the rule data and the current tier and expedition
 * must be set first. OnLevelEnter is reached from two hooks; because it only assigns values,
 * running it twice gives the same result.
 */
using Fendavex.CustomLevelDifficulty.Data;
using GameData;
using Gear;
using HarmonyLib;
using System;
using System.IO;
using MTFO.Managers;
using Newtonsoft.Json;
using Player;
using SNetwork;
using System.Collections.Generic;
using UnhollowerBaseLib;
using UnityEngine;

namespace Fendavex.CustomLevelDifficulty;

internal static class Patches
{
    /// <summary>
    /// Applies every PlayerOverrides entry whose tier matches the current one and whose
    /// BlacklistedExpeditions does not contain the current index. Entries apply in list order, so
    /// the last match wins. Example: given two entries for the same tier, neither excluding index
    /// 3, expedition 3 ends with the second entry's values.
    /// </summary>
    private static void OnLevelEnter()
    {
        // If this tier requires certain buffs use that, if not use standard
        var data = GameInfo.DifficultyData.PlayerOverrides;
        var localPlayer = PlayerManager.GetLocalPlayerAgent();
        // For each override
        for (int i = 0; i < data.Count; ++i)
        {
            var levelInfo = data[i];
            // If the tier is valid
            if (levelInfo.Tier == GameInfo.Tier)
            {
                // See if the expedition is blacklisted
                bool isValid = true;
                for (int j = 0; j < levelInfo.BlacklistedExpeditions.Count; ++j)
                {
                    var blacklisted = levelInfo.BlacklistedExpeditions[j];
                    if (blacklisted == GameInfo.ExpeditionIndex) { isValid = false; break; }
                }

                // If its not banned, apply it
                // Apply will work on host and client
                if (isValid)
                {
                    Console.WriteLine("Found valid player data");

                    var playerData = localPlayer.PlayerData;
                    var newData = levelInfo.Data;

                    // The agent's player data gets the override's values and is assigned back to
                    // the agent.
                    playerData.health = newData.health;
                    playerData.healthRegenStartDelayAfterDamage = newData.healthRegenStartDelayAfterDamage;
                    playerData.healthRegenRelMax = newData.healthRegenRelMax;
                    playerData.healthRegenDelay = newData.healthRegenDelay;
                    playerData.healthRegenPerSecond = newData.healthRegenPerSecond;


                    localPlayer.PlayerData = playerData;
                }
            }
        }
    }

    // Block registering banned gear as equipped
    [HarmonyPatch(typeof(GearManager), nameof(GearManager.RegisterGearInSlotAsEquipped))]
    private static class NoEquipPatch
    {
        /// <summary>
        /// Returning false makes Harmony skip the original method, so a banned instance key is
        /// never registered as equipped through this call.
        /// </summary>
        public static bool Prefix(string itemInstanceKey)
        {
            return !GameInfo.IsGearBannedForLevel(itemInstanceKey);
        }
    }

    [HarmonyPatch(typeof(GearManager), nameof(GearManager.GetAllGearForSlot))]
    private static class GetNonBannedGearPatch
    {
        // Filter banned gear
        public static void Postfix(ref Il2CppReferenceArray<GearIDRange> __result)
        {
            // Copy Il2CppReferenceArray
            var scriptGearData = new System.Collections.Generic.List<GearIDRange>();
            // Every caller of GetAllGearForSlot, including the replacement searches here and in
            // GameInfo, receives only allowed gear in the original order; a slot where everything
            // is banned yields an empty array.
            for (int i = 0; i < __result.Length; ++i)
            {
                if (!GameInfo.IsGearBannedForLevel(__result[i].PlayfabItemInstanceId))
                {
                    scriptGearData.Add(__result[i]);
                }
            }

            // Set reference to unbanned
            __result = scriptGearData.ToArray();
        }
    }

    [HarmonyPatch(typeof(PlayerBackpackManager), nameof(PlayerBackpackManager.EquipLocalGear))]
    private static class ReplaceBannedGearPatch
    {
        /// <summary>
        /// Runs before the original equip, and reassigning the ref parameter makes the original
        /// equip the replacement instead. When no allowed item exists, the banned gear is passed
        /// through unchanged.
        /// </summary>
        public static void Prefix(ref GearIDRange gearSetup)
        {
            // If the current gear is banned, equip a random item
            if (GameInfo.IsGearBannedForLevel(gearSetup.PlayfabItemInstanceId))
            {
                Console.WriteLine("> SWITCHING TO BANNED GEAR IS NOT ALLOWED!");
                // The slot comes from the base item's datablock, so the replacement is chosen from
                // the same slot.
                var itemData = GameData.GameDataBlockBase<ItemDataBlock>.GetBlock(gearSetup.GetCompID(eGearComponent.BaseItem));
                var slot = itemData.inventorySlot;
                var allGear = Gear.GearManager.GetAllGearForSlot(slot);

                if (allGear != null)
                {
                    // Replace
                    for (int i = 0; i < allGear.Length; ++i)
                    {
                        var gear = allGear[i];
                        if (!GameInfo.IsGearBannedForLevel(gear.PlayfabItemInstanceId))
                        {
                            Console.WriteLine("> Found replacement (" + gear.PublicGearName + ")");
                            gearSetup = gear;

                            // Set saved equip for this item
                            switch (slot)
                            {
                                case InventorySlot.GearStandard:
                                    Gear.GearManager.FavoritesData.LastEquipped_Standard = gear.PlayfabItemId;
                                    break;
                                case InventorySlot.GearSpecial:
                                    Gear.GearManager.FavoritesData.LastEquipped_Special = gear.PlayfabItemId;
                                    break;
                                case InventorySlot.GearClass:
                                    Gear.GearManager.FavoritesData.LastEquipped_Class = gear.PlayfabItemId;
                                    break;
                                case InventorySlot.GearMelee:
                                    Gear.GearManager.FavoritesData.LastEquipped_Melee = gear.PlayfabItemId;
                                    break;
                            }
                            // Favorites are saved after the slot's last-equipped entry is updated;
                            // any slot other than the four gear slots leaves favorites untouched.
                            // The registration that follows passes NoEquipPatch because the
                            // replacement is not banned.
                            Gear.GearManager.SaveFavoritesData();
                            Gear.GearManager.RegisterGearInSlotAsEquipped(gear.PlayfabItemInstanceId, slot);

                            break;
                        }
                    }
                }
            }
        }
    }

    [HarmonyPatch(typeof(SNet_GlobalManager), nameof(SNet_GlobalManager.OnPlayerEvent))]
    private static class PlayerEventHook
    {
        /// <summary>
        /// Only the local player's PLAYER_ENTERED_LOBBY event re-checks gear; other players' events
        /// and all other event types are ignored.
        /// </summary>
        public static void Postfix(SNet_Player player, SNet_PlayerEvent playerEvent, SNet_PlayerEventReason reason)
        {
            // Idgaf I just want speed
            if (playerEvent == SNet_PlayerEvent.PLAYER_ENTERED_LOBBY)
            {
                if (player.IsLocal)
                {
                    GameInfo.RemoveBannedGear();
                }
            }
        }
    }

    [HarmonyPatch(typeof(GS_InLevel), nameof(GS_InLevel.Enter))]
    private static class InLevelPatch
    {
        /// <summary>
        /// Second path to OnLevelEnter, reached each time the in-level state is entered.
        /// </summary>
        public static void Postfix()
        {
            // On the host level can be started without null generation state so
            OnLevelEnter();
        }
    }

    [HarmonyPatch(typeof(GS_Startup), nameof(GS_Startup.Enter))]
    private static class StartupPatch
    {
        /// <summary>
        /// Starts from an empty rule set so GameInfo does not hold null before the file is read.
        /// The file is read only when MTFO reports custom content and the file exists in the custom
        /// path. The listener is created afterwards, and Create ignores repeat calls, so
        /// re-entering startup adds no second listener.
        /// </summary>
        public static void Postfix()
        {
            // Load difficulty data
            GameInfo.DifficultyData = new DifficultyData();
            if (ConfigManager.HasCustomContent)
            {
                var path = Path.Combine(ConfigManager.CustomPath, "GameData_CustomDifficultyData_bin.json");
                if (File.Exists(path))
                {
                    GameInfo.DifficultyData = JsonConvert.DeserializeObject<DifficultyData>(File.ReadAllText(path));
                }
            }

            // Create change listener
            ExpeditionChangeListener.Create();
        }
    }

    // Hook into expedition starting
    [HarmonyPatch(typeof(GS_Generating), nameof(GS_Generating.Exit))]
    private static class GeneratingLevelPatch
    {
        /// <summary>
        /// Reads the pending next state before the exit completes, and applies overrides only when
        /// generation hands over to InLevel.
        /// </summary>
        public static void Prefix()
        {
            var nextState = GameStateManager.Current.m_nextState;
            if (nextState == eGameStateName.InLevel) { OnLevelEnter(); }
        }
    }
}
