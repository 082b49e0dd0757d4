// Stand-in for the game's items and data blocks (global namespace, GameData): the syringe held in first
// person and its apply coroutine, stepped through MoveNext as the game does.
using System.Collections.Generic;
using GameData;
using Player;
using UnityEngine;

namespace GameData
{
    public class GameDataBlockBase<T> where T : GameDataBlockBase<T>
    {
        private static readonly Dictionary<uint, T> s_blockByID = new();

        public uint persistentID;

        public string name;

        public static T GetBlock(uint persistentID) => s_blockByID.TryGetValue(persistentID, out var block) ? block : null;

        /// <summary>
        /// Stand-in for the game's data block loading: makes a block known by its persistent ID.
        /// </summary>
        public static void AddBlock(T block) => s_blockByID[block.persistentID] = block;
    }

    public class ItemDataBlock : GameDataBlockBase<ItemDataBlock>
    {
        public InventorySlot inventorySlot;
    }

    public class PlayerDataBlock : GameDataBlockBase<PlayerDataBlock>
    {
        public float health;

        public float healthRegenStartDelayAfterDamage;

        public float healthRegenRelMax;

        public float healthRegenDelay;

        public float healthRegenPerSecond;
    }
}

public class SyringeFirstPerson : MonoBehaviour
{
    public ItemDataBlock ItemDataBlock;

    public PlayerAgent Owner;

    public FirstPersonItemHolder FPItemHolder;

    public bool m_applyTriggered;

    public _ApplySyringe_d__18 ApplySyringe()
    {
        m_applyTriggered = true;
        return new _ApplySyringe_d__18(0) { __4__this = this };
    }

    /// <summary>
    /// The game's apply coroutine: set up, inject, clean up. The item's own effect is not in the stand-in.
    /// </summary>
    public sealed class _ApplySyringe_d__18 : Il2CppSystem.Object
    {
        public int __1__state;

        public Il2CppSystem.Object __2__current;

        public SyringeFirstPerson __4__this;

        public _ApplySyringe_d__18(int __1__state) => this.__1__state = __1__state;

        public bool MoveNext()
        {
            switch (__1__state)
            {
                case 0:
                    __4__this.FPItemHolder.SetItemAnimWeightOverrides(true, 1f);
                    __2__current = new WaitForSeconds(0.3f);
                    __1__state = 1;
                    return true;
                case 1:
                    __4__this.Owner.FPItemHolder.ItemHiddenTrigger = true;
                    __2__current = new WaitForSeconds(1f);
                    __1__state = 2;
                    return true;
                case 2:
                    __4__this.FPItemHolder.SetItemAnimWeightOverrides(false, 0f);
                    PlayerBackpackManager.ClearLocalSlot(InventorySlot.Consumable, true, true);
                    __4__this.m_applyTriggered = false;
                    __1__state = -1;
                    return false;
                default:
                    return false;
            }
        }
    }
}
