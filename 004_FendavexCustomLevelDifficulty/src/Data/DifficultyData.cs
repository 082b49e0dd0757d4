using System.Collections.Generic;

namespace Fendavex.CustomLevelDifficulty.Data
{
    /// <summary>
    /// The constructor gives both lists empty defaults, so an empty DifficultyData restricts
    /// nothing.
    /// </summary>
    public class DifficultyData
    {
        public List<WeaponRestrictionData> WeaponRestrictions { get; set; }
        public List<PlayerBalancingData> PlayerOverrides { get; set; }

        public DifficultyData()
        {
            WeaponRestrictions = new List<WeaponRestrictionData>();
            PlayerOverrides = new List<PlayerBalancingData>();
        }
    }

    public class PlayerBalancingData
    {
        public eRundownTier Tier { get; set; } // See RundownDataBlock.GameTier
        /// <summary>
        /// Expedition indexes in this tier where the override does not apply.
        /// </summary>
        public List<int> BlacklistedExpeditions { get; set; }
        public PlayerOverrideData Data { get; set; }
    }

    public class PlayerOverrideData
    {
        public float health;
        public float healthRegenStartDelayAfterDamage;
        // Percent value that affects max regen
        public float healthRegenRelMax;
        // Seconds to wait before regen starts
        public float healthRegenDelay;
        // Percent per second heal percentage on the current total health value
        public float healthRegenPerSecond;
    }

    // Base class
    public class SpecificLevelData
    {
        public eRundownTier Tier { get; set; } // See RundownDataBlock.GameTier
        public int ExpeditionIndex { get; set; } // Index of the expedition in the tier list (for modded tiers too)
    }

    // Applies only to weapons to not make json too complicated
    public class SpecificWeaponLevelData : SpecificLevelData
    {
        // MaxInstances of the gear that can be used for all players. Do not include yourself as the host
        // 1 for one allowed, 2 for two allowed, etc
        // 0 for unlimited
        public int MaxInstances { get; set; }
        // CharacterRestrictions
        public List<WeaponCharacterRestrictionsData> CharacterRestrictions { get; set; }
    }

    public class WeaponCharacterRestrictionsData
    {
        /// <summary>
        /// Compared with the local player's character index.
        /// </summary>
        public int CharacterIndex { get; set; } // eCharacter as char for json friendly
        public bool Enabled { get; set; } // If this is enabled for the character in this level (in questions)
    }

    public class WeaponRestrictionData
    {
        public uint OfflineDataPersistentID { get; set; }
        /// <summary>
        /// Gear is matched by this built string, so the config needs only the persistent ID.
        /// </summary>
        public string PlayfabInstanceID => "OfflineGear_ID_" + OfflineDataPersistentID;
        /// <summary>
        /// True selects blacklist mode. False bans the gear on every level not in
        /// WhitelistedLevels.
        /// </summary>
        public bool UseBlacklist { get; set; }
        // For weapons, your have a max instances you can have for this weapon in this expedition
        // Specific Character restrictions of multiple character restrictions for a single weapon

        public List<SpecificLevelData> BlacklistedLevels { get; set; }
        /// <summary>
        /// Also used in blacklist mode, for count and character limits on matching levels.
        /// </summary>
        public List<SpecificWeaponLevelData> WhitelistedLevels { get; set; }

        // Not provided
        public bool internalEnabled { get; set; }
        /// <summary>
        /// Used only in log messages.
        /// </summary>
        public string name { get; set; }
    }
}
