// Stand-in for the game's player classes (Player): the agents, their first-person item holder, and the
// backpacks with the gear in each slot.
using System.Collections.Generic;
using Agents;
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

    public enum InputFilter
    {
        None
    }

    public class FPSCamera : MonoBehaviour
    {
        public Vector3 Position => transform.position;

        public Vector3 Forward => transform.forward;

        public Vector3 CameraRayDir => Forward;

        public Vector3 CameraRayPos => Position + Forward * CameraRayDist;

        public float CameraRayDist = 10f;

        /// <summary>
        /// The object the camera looks at, within 100 m.
        /// </summary>
        public GameObject CameraRayObject => Physics.Raycast(Position, Forward, out var hit, 100f, LayerManager.MASK_BULLETWEAPON_RAY) ? hit.collider.gameObject : null;
    }

    public class PlayerSync : IReplicatorSupplier
    {
        public PlayerAgent m_agent;

        public int m_firedBullets;

        public void RegisterFiredBullets(int count) => m_firedBullets += count;
    }

    public class Interact_Revive : MonoBehaviour
    {
        public int m_triggered;

        public void TriggerInteractionAction() => m_triggered++;
    }

    public class PlayerAgent : Agent
    {
        public static float LastLocalShotFiredTime;

        public FirstPersonItemHolder FPItemHolder;

        public FPSCamera FPSCamera;

        public Dam_PlayerDamageBase Damage;

        public Interact_Revive ReviveInteraction;

        public PlayerSync Sync;

        public PlayerLocomotion Locomotion;

        public InputFilter InputFilter;

        public float MeleeBuffTimer;

        public override NoiseType Noise
        {
            get => base.Noise;
            set => base.Noise = value;
        }

        public PlayerDataBlock PlayerData;

        public SNet_Replicator m_replicator;

        public SNet_Player Owner;

        public string PlayerName = "Prisoner";

        public SNet_Replicator GetReplicator() => m_replicator;

        public bool IsLocallyOwned => Owner != null && Owner.IsLocal;

        /// <summary>
        /// The game sets an agent up for its player once spawned, and reports it.
        /// </summary>
        public void Setup(SNet_Player owner)
        {
            Owner = owner;
            owner.PlayerAgent = this;
            FPItemHolder ??= gameObject.AddComponent<FirstPersonItemHolder>();
            FPSCamera ??= gameObject.AddComponent<FPSCamera>();
            Damage ??= gameObject.AddComponent<Dam_PlayerDamageBase>();
            Damage.Owner = this;
            ReviveInteraction ??= gameObject.AddComponent<Interact_Revive>();
            Locomotion ??= gameObject.AddComponent<PlayerLocomotion>();
            Sync ??= gameObject.AddComponent<PlayerSync>();
            Sync.m_agent = this;
            m_replicator ??= new SNet_Replicator(SNet_ReplicatorType.SelfManaged) { OwningPlayer = owner, ReplicatorSupplier = Sync };
            SNet_GlobalManager.OnPlayerEvent(owner, SNet_PlayerEvent.PlayerAgentSetupDone, SNet_PlayerEventReason.None);
        }

        public void OnDespawn() => m_replicator?.Despawn();
    }

    public static class PlayerManager
    {
        public static PlayerAgent m_localPlayerAgent;

        public static readonly Il2CppSystem.Collections.Generic.List<PlayerAgent> PlayerAgentsInLevel = new();

        public static PlayerAgent GetLocalPlayerAgent() => m_localPlayerAgent;
    }

    public class FirstPersonItemHolder : MonoBehaviour
    {
        public bool ItemHiddenTrigger;

        public bool m_itemAnimWeightOverride;

        public float m_itemAnimWeight;

        public void DontRelax() { }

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

        public static void PickupHealthRel(float healthRel, PlayerAgent agent) => agent.Damage.AddHealth(healthRel * agent.Damage.HealthMax);

        public static void ClearLocalSlot(InventorySlot slot, bool sync, bool removeItem) => LocalBackpack.Slots.Remove(slot);
    }
}
