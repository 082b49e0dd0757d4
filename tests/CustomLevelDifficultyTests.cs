/*
 * Tests the level-difficulty plug-in: the config it loads at start-up, per-tier player overrides
 * applied on level entry, and gear restrictions that filter gear lists, swap out banned equipped
 * gear and count copies held by other players. Each test starts from empty gear tables and an
 * empty local backpack, then re-enters Startup. Dispose takes the extra player out of the lobby
 * and the backpack map and returns the game to Lobby. All test classes share static game state
 * through GameCollection, so each test depends on this setup and teardown running around it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fendavex.CustomLevelDifficulty;
using Fendavex.CustomLevelDifficulty.Data;
using GameData;
using Gear;
using Player;
using SNetwork;
using Xunit;

namespace Fendavex.Tests
{
    [Collection(GameCollection.Name)]
    public class CustomLevelDifficultyTests : IDisposable
    {
        /// <summary>
        /// Tier B, expedition index 1. The blacklist and whitelist tests point their restriction at
        /// this level, and the shared instance is never changed.
        /// </summary>
        private static readonly SpecificWeaponLevelData B1 = new() { Tier = eRundownTier.TierB, ExpeditionIndex = 1 };

        /// <summary>
        /// A second player with character index 1, added to the lobby only by the MaxInstances
        /// test. Dispose still removes it from both the lobby and the backpack map after every
        /// test.
        /// </summary>
        private readonly SNet_Player other = new() { CharacterIndex = 1 };

        public CustomLevelDifficultyTests()
        {
            // Gear tables are cleared before the state change, so the reloaded config and its
            // listeners never see gear left over from earlier tests.
            GearManager.m_gearPerSlot.Clear();
            GearManager.m_equippedPerSlot.Clear();
            PlayerBackpackManager.LocalBackpack.Slots.Clear();
            // Re-entering start-up reloads the shipped example config.
            GameStateManager.ChangeState(eGameStateName.Startup);
        }

        public void Dispose()
        {
            SNet.Lobby.Players.Remove(other);
            PlayerBackpackManager.m_backpacks.Remove(other);
            // Leaves the shared game in the Lobby state for whichever test runs next.
            GameStateManager.ChangeState(eGameStateName.Lobby);
        }

        /// <summary>
        /// For id 5 this registers item block 105 and a gear with instance ID "OfflineGear_ID_5"
        /// and item ID "Gear5". Its base-item component points at block 105. The gear is appended
        /// to its slot's list, and the list is created on first use.
        /// </summary>
        private static GearIDRange AddGear(uint id, InventorySlot slot)
        {
            ItemDataBlock.AddBlock(new ItemDataBlock { persistentID = 100 + id, inventorySlot = slot });
            var gear = new GearIDRange { PlayfabItemInstanceId = "OfflineGear_ID_" + id, PlayfabItemId = "Gear" + id, PublicGearName = "Gear " + id };
            gear.m_comps[(int)eGearComponent.BaseItem] = 100 + id;
            if (!GearManager.m_gearPerSlot.TryGetValue(slot, out var list))
            {
                GearManager.m_gearPerSlot[slot] = list = new List<GearIDRange>();
            }
            list.Add(gear);
            return gear;
        }

        private static void Generate(eRundownTier tier, int index)
        {
            // The expedition is set before entering Generating so listeners see the new level
            // during generation. The one-frame tick lets the handlers finish before the test
            // asserts.
            RundownManager.SetActiveExpedition(new pActiveExpedition { tier = tier, expeditionIndex = index });
            GameStateManager.ChangeState(eGameStateName.Generating);
            GameBoot.Frames(1);
        }

        private static void Config(WeaponRestrictionData restriction, eRundownTier tier, int index)
        {
            // The persistent ID 7 ties this restriction to "OfflineGear_ID_7", so gear 8 stays
            // unaffected in the tests below. Tier and index are written directly, with no
            // generation step.
            restriction.OfflineDataPersistentID = 7;
            restriction.internalEnabled = true;
            GameInfo.DifficultyData = new DifficultyData { WeaponRestrictions = { restriction } };
            GameInfo.Tier = tier;
            GameInfo.ExpeditionIndex = index;
        }

        [Fact]
        public void StartupLoadsTheShippedConfig()
        {
            // The config loaded at start-up holds exactly one weapon restriction, for gear 5, and
            // exactly one player override, for tier D.
            var restriction = Assert.Single(GameInfo.DifficultyData.WeaponRestrictions);
            Assert.Equal("OfflineGear_ID_5", restriction.PlayfabInstanceID);
            Assert.Equal(eRundownTier.TierD, Assert.Single(GameInfo.DifficultyData.PlayerOverrides).Tier);
        }

        [Fact]
        public void OverridesApplyOnLevelEntryForTheMatchingTierOnly()
        {
            // Baseline health is 25. Levels A1 and D2 leave it unchanged. Only D0 matches the
            // override, which sets health to 50 and regeneration to 0.01 per second once InLevel
            // is entered.
            var agent = PlayerManager.GetLocalPlayerAgent();
            agent.PlayerData = new PlayerDataBlock { health = 25 };

            Generate(eRundownTier.TierA, 1);
            GameStateManager.ChangeState(eGameStateName.InLevel);
            Assert.Equal(25, agent.PlayerData.health);

            Generate(eRundownTier.TierD, 2);
            GameStateManager.ChangeState(eGameStateName.InLevel);
            Assert.Equal(25, agent.PlayerData.health);

            Generate(eRundownTier.TierD, 0);
            // Shows that generating an expedition updates GameInfo.Tier before the level is
            // entered.
            Assert.Equal(eRundownTier.TierD, GameInfo.Tier);
            GameStateManager.ChangeState(eGameStateName.InLevel);
            Assert.Equal(50, agent.PlayerData.health);
            Assert.Equal(0.01f, agent.PlayerData.healthRegenPerSecond);
        }

        [Fact]
        public void BannedGearIsFilteredSwappedAndRemoved()
        {
            // Gear 5 is the one the loaded config bans. Gear 6 shares its slot and becomes the
            // replacement.
            var banned = AddGear(5, InventorySlot.GearStandard);
            var allowed = AddGear(6, InventorySlot.GearStandard);
            PlayerBackpackManager.EquipLocalGear(banned);
            Assert.Same(banned, PlayerBackpackManager.LocalBackpack.Slots[InventorySlot.GearStandard].GearIDRange);

            // The listener sees the expedition change while generating and swaps the banned gear out.
            Generate(eRundownTier.TierA, 0);
            // The swap updates both the backpack slot and the gear manager's equipped record.
            Assert.Same(allowed, PlayerBackpackManager.LocalBackpack.Slots[InventorySlot.GearStandard].GearIDRange);
            Assert.Equal("OfflineGear_ID_6", GearManager.m_equippedPerSlot[InventorySlot.GearStandard]);

            // Once the ban is active, the slot list hides gear 5. Registering it as equipped or
            // equipping it locally leaves gear 6 in place, and favorites record "Gear6" as last
            // equipped.
            Assert.Equal(new[] { allowed }, GearManager.GetAllGearForSlot(InventorySlot.GearStandard).ToArray());
            GearManager.RegisterGearInSlotAsEquipped(banned.PlayfabItemInstanceId, InventorySlot.GearStandard);
            Assert.Equal("OfflineGear_ID_6", GearManager.m_equippedPerSlot[InventorySlot.GearStandard]);
            PlayerBackpackManager.EquipLocalGear(banned);
            Assert.Same(allowed, PlayerBackpackManager.LocalBackpack.Slots[InventorySlot.GearStandard].GearIDRange);
            Assert.Equal("Gear6", GearManager.FavoritesData.LastEquipped_Standard);

            // Entering the lobby removes it too.
            PlayerBackpackManager.LocalBackpack.Slots[InventorySlot.GearStandard].GearIDRange = banned;
            // Gear 5 was just put back into the slot directly, bypassing the filters. The local
            // player joining the lobby triggers its removal, and taking the player out of Players
            // afterwards undoes the join.
            SNet.Lobby.PlayerJoined(SNet.LocalPlayer);
            SNet.Lobby.Players.Remove(SNet.LocalPlayer);
            Assert.Same(allowed, PlayerBackpackManager.LocalBackpack.Slots[InventorySlot.GearStandard].GearIDRange);
        }

        [Fact]
        public void NoConfigBansNothing()
        {
            // Both a null config and an empty config leave every gear allowed.
            GameInfo.DifficultyData = null;
            Assert.False(GameInfo.IsGearBannedForLevel("OfflineGear_ID_5"));
            GameInfo.DifficultyData = new DifficultyData();
            Assert.False(GameInfo.IsGearBannedForLevel("OfflineGear_ID_5"));
        }

        [Fact]
        public void BlacklistBansListedLevelsAndWhitelistBansTheRest()
        {
            // With the blacklist, gear 7 is banned at B1 but gear 8 is not, since the restriction
            // covers only ID 7. At B0 the level is not listed, so gear 7 is allowed.
            Config(new WeaponRestrictionData { UseBlacklist = true, BlacklistedLevels = new() { B1 } }, eRundownTier.TierB, 1);
            Assert.True(GameInfo.IsGearBannedForLevel("OfflineGear_ID_7"));
            Assert.False(GameInfo.IsGearBannedForLevel("OfflineGear_ID_8"));
            GameInfo.ExpeditionIndex = 0;
            Assert.False(GameInfo.IsGearBannedForLevel("OfflineGear_ID_7"));

            // With the whitelist the result flips: gear 7 is allowed at the listed B1 and banned
            // at B0.
            Config(new WeaponRestrictionData { UseBlacklist = false, WhitelistedLevels = new() { B1 } }, eRundownTier.TierB, 1);
            Assert.False(GameInfo.IsGearBannedForLevel("OfflineGear_ID_7"));
            GameInfo.ExpeditionIndex = 0;
            Assert.True(GameInfo.IsGearBannedForLevel("OfflineGear_ID_7"));
        }

        [Fact]
        public void MaxInstancesCountsTheOtherPlayersOnly()
        {
            var gear = AddGear(7, InventorySlot.GearSpecial);
            // MaxInstances is 1 at B1. While only the local player holds gear 7 it stays allowed,
            // so the local copy is not counted. Once the other player holds one, the count reaches
            // 1 and the gear is banned.
            Config(new WeaponRestrictionData { WhitelistedLevels = new() { new() { Tier = eRundownTier.TierB, ExpeditionIndex = 1, MaxInstances = 1 } } }, eRundownTier.TierB, 1);
            PlayerBackpackManager.LocalBackpack.Slots[InventorySlot.GearSpecial] = new BackpackItem { GearIDRange = gear };
            SNet.Lobby.Players.Add(other);
            PlayerBackpackManager.m_backpacks[other] = new PlayerBackpack();
            Assert.False(GameInfo.IsGearBannedForLevel("OfflineGear_ID_7"));

            PlayerBackpackManager.m_backpacks[other].Slots[InventorySlot.GearSpecial] = new BackpackItem { GearIDRange = gear };
            Assert.True(GameInfo.IsGearBannedForLevel("OfflineGear_ID_7"));
        }

        [Fact]
        public void CharacterRestrictionBansForThatCharacterOnly()
        {
            AddGear(7, InventorySlot.GearSpecial);
            // Character 2 is disabled for this level. The blacklist is empty, so the ban below
            // comes only from the whitelisted entry's character restriction.
            var level = new SpecificWeaponLevelData { Tier = eRundownTier.TierB, ExpeditionIndex = 1, CharacterRestrictions = new() { new() { CharacterIndex = 2, Enabled = false } } };
            Config(new WeaponRestrictionData { UseBlacklist = true, BlacklistedLevels = new(), WhitelistedLevels = new() { level } }, eRundownTier.TierB, 1);
            Assert.False(GameInfo.IsGearBannedForLevel("OfflineGear_ID_7"));
            // The finally block restores character index 0, so later tests see the local player
            // unchanged.
            SNet.LocalPlayer.CharacterIndex = 2;
            try
            {
                Assert.True(GameInfo.IsGearBannedForLevel("OfflineGear_ID_7"));
            }
            finally
            {
                SNet.LocalPlayer.CharacterIndex = 0;
            }
        }
    }
}
