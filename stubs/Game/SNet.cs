// Stand-in for the game's networking (SNetwork): the players and the lobby, the player events the game raises,
// replicators with their packets, and sending. There is one process: the local player is the lobby's master,
// and bytes sent to another player of the lobby are received by this process as that player (the local player
// is switched for the call), so both ends of a message run. Replication routes received bytes
// [key:2][packet index:1][payload] to the replicator of that key.
using System;
using System.Collections.Generic;
using Player;
using UnhollowerBaseLib;

namespace SNetwork
{
    public enum SNet_PlayerEvent
    {
        PLAYER_ENTERED_LOBBY,
        PLAYER_AGENT_SPAWNED,
        PlayerAgentSetupDone,
        PLAYER_AGENT_INDICATE_DESPAWN
    }

    public enum SNet_PlayerEventReason
    {
        None
    }

    public enum SNet_ChannelType
    {
        GameOrderCritical,
        GameNonCritical
    }

    public enum SNet_SendGroup
    {
        All
    }

    public enum SNet_SendQuality
    {
        Reliable,
        Unreliable
    }

    public enum SNet_ReplicatorType
    {
        StateReplicator,
        SelfManaged
    }

    public enum eCapturePass
    {
        FirstPass
    }

    public class SNet_Player : UnityEngine.Object
    {
        public bool IsMaster;

        public int CharacterIndex;

        public string NickName = "Prisoner";

        public ulong Lookup;

        public PlayerAgent PlayerAgent;

        public bool IsLocal => this == SNet.LocalPlayer;
    }

    public class SNet_Lobby
    {
        public readonly List<SNet_Player> Players = new();

        public void PlayerJoined(SNet_Player player)
        {
            Players.Add(player);
            SNet_GlobalManager.OnPlayerEvent(player, SNet_PlayerEvent.PLAYER_ENTERED_LOBBY, SNet_PlayerEventReason.None);
        }
    }

    public static class SNet
    {
        public static SNet_Player LocalPlayer = new() { IsMaster = true, Lookup = 1 };

        public static SNet_Lobby Lobby;

        public static readonly SNet_Core Core = new();

        public static readonly SNet_Replication Replication = new();

        public static readonly SNet_Capture Capture = new();

        public static bool IsMaster => LocalPlayer.IsMaster;

        public static SNet_Player Master => LocalPlayer.IsMaster ? LocalPlayer : Lobby?.Players.Find(p => p.IsMaster);

        public static bool HasMaster => Master != null;

        public static void GetSendSettings(ref SNet_ChannelType type, out SNet_SendGroup group, out SNet_SendQuality quality, out int channel)
        {
            group = SNet_SendGroup.All;
            quality = type == SNet_ChannelType.GameNonCritical ? SNet_SendQuality.Unreliable : SNet_SendQuality.Reliable;
            channel = (int)type;
        }
    }

    public class SNet_Core
    {
        public void SendBytes(byte[] bytes, SNet_SendGroup group, SNet_SendQuality quality, int channel)
        {
            foreach (var player in (SNet.Lobby?.Players ?? new()).ToArray())
            {
                if (!player.IsLocal)
                {
                    Deliver(bytes, player);
                }
            }
        }

        public void SendBytes(byte[] bytes, SNet_SendQuality quality, int channel, SNet_Player player)
        {
            if (player != null && !player.IsLocal)
            {
                Deliver(bytes, player);
            }
        }

        /// <summary>
        /// Runs the receiving end at once, in this process and within this call. The game's
        /// networking sends the bytes over the network, so they arrive later in another process.
        /// </summary>
        private static void Deliver(byte[] bytes, SNet_Player receiver)
        {
            var sender = SNet.LocalPlayer;
            SNet.LocalPlayer = receiver;
            try
            {
                SNet.Replication.m_lastSender = sender;
                SNet.Replication.ReceiveBytes(bytes);
            }
            finally
            {
                SNet.LocalPlayer = sender;
            }
        }
    }

    public class SNet_Capture
    {
        // Captures are kept for players joining mid-level, which the stand-in has not.
        public void CaptureToBuffer(byte[] bytes, eCapturePass pass) { }
    }

    public class SNet_Replication
    {
        private static ushort lastKey;

        internal static readonly Dictionary<ushort, SNet_Replicator> replicators = new();

        public SNet_Player m_lastSender;

        public ulong LastSenderID => m_lastSender?.Lookup ?? 0;

        public static ushort AllocateKey(SNet_ReplicatorType type, ushort ownerKey) => ++lastKey;

        public bool TryGetLastSender(ref SNet_Player player, bool includeLocal)
        {
            player = m_lastSender;
            return player != null;
        }

        public bool IsLastSenderMaster() => m_lastSender != null && m_lastSender.IsMaster;

        public bool IsLastSenderInSessionHub() => m_lastSender != null && SNet.Lobby != null && SNet.Lobby.Players.Contains(m_lastSender);

        /// <summary>
        /// Routes received bytes to the replicator of their key.
        /// </summary>
        public void ReceiveBytes(Il2CppStructArray<byte> bytes)
        {
            if (bytes.Length >= 3 && replicators.TryGetValue(BitConverter.ToUInt16(bytes, 0), out var replicator))
            {
                replicator.RevieveBytes(bytes[2], bytes);
            }
        }

        // Recalled bytes restore a state for players joining mid-level, which the stand-in has not.
        public void RecallBytes(Il2CppStructArray<byte> bytes, uint size) { }
    }

    public class IReplicator : Il2CppSystem.Object
    {
        public IReplicator() { }

        public IReplicator(IntPtr pointer) : base(pointer) { }
    }

    public class IReplicatorSupplier : UnityEngine.MonoBehaviour
    {
        public IReplicatorSupplier() { }

        public IReplicatorSupplier(IntPtr pointer) : base(pointer) { }
    }

    public class SNet_Packet : Il2CppSystem.Object
    {
        public IReplicator m_replicator;

        public byte Index;

        public Action<byte[]> m_receive;

        public void Setup(IReplicator replicator, byte index)
        {
            m_replicator = replicator;
            Index = index;
        }

        public void ReceiveBytes(Il2CppStructArray<byte> bytes) => m_receive?.Invoke(bytes);
    }

    /// <summary>
    /// A replicator of the game: its key, owner and packets, listed by key for received bytes.
    /// </summary>
    public class SNet_Replicator : IReplicator
    {
        public IReplicatorSupplier m_supplier;
        public Il2CppSystem.Collections.Generic.List<SNet_Packet> m_packets = new();
        public string name = string.Empty;
        public SNet_ReplicatorType Type;
        public bool OwnedByMaster;
        public SNet_Player OwningPlayer;
        private ushort key;

        public SNet_Replicator(SNet_ReplicatorType type)
        {
            Type = type;
            Key = SNet_Replication.AllocateKey(type, 0);
        }

        public IReplicatorSupplier ReplicatorSupplier
        {
            get => m_supplier;
            set => m_supplier = value;
        }

        public ushort Key
        {
            get => key;
            set
            {
                SNet_Replication.replicators.Remove(key);
                key = value;
                SNet_Replication.replicators[key] = this;
            }
        }

        public byte[] KeyBytes
        {
            get => BitConverter.GetBytes(key);
            set => Key = BitConverter.ToUInt16(value, 0);
        }

        public bool LocallyOwned => OwningPlayer != null && OwningPlayer.IsLocal;

        public void AddPacket(SNet_Packet packet)
        {
            packet.Setup(this, (byte)m_packets.Count);
            m_packets.Add(packet);
        }

        public void RevieveBytes(int packetIndex, Il2CppStructArray<byte> bytes)
        {
            if (packetIndex < m_packets.Count)
            {
                m_packets[packetIndex].ReceiveBytes(bytes);
            }
        }

        public void Despawn() => SNet_Replication.replicators.Remove(key);
    }

    public class SNet_GlobalManager
    {
        public static void OnPlayerEvent(SNet_Player player, SNet_PlayerEvent playerEvent, SNet_PlayerEventReason reason) { }
    }
}
