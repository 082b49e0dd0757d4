/*
 * Wraps a game SNet_Replicator so that custom packets can share packet indexes with the game's own
 * packets. Each wrapper is registered in a static list and found by replicator key. Harmony
 * prefixes on the replicator's AddPacket and RevieveBytes search that list and, when a wrapper
 * matches, hand the call to it and skip the game's method. The wrapper keeps one combined list,
 * allPackets, in which the game's packets are kept ahead of custom packets, so an incoming index
 * can select either kind. When the game adds a packet after custom ones exist, the custom packets
 * move up one slot and rewrite their headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Fendavex.RundownExperiment.Patches;
using Fendavex.RundownExperiment.Utils.CustomSNet.Shared;
using HarmonyLib;
using UnhollowerBaseLib;
using SNetwork;

namespace Fendavex.RundownExperiment.Utils.CustomSNet;

public class ReplicatorWrapper {
    /// <summary>
    /// The wrapped game object; most properties read and write through it, so they throw once
    /// DespawnCustom has set it to null.
    /// </summary>
    protected SNet_Replicator replicator;
    public IReplicatorSupplier m_supplier { get => replicator.m_supplier; set => replicator.m_supplier = value; }
    public Il2CppSystem.Collections.Generic.List<SNet_Packet> m_packets { get => replicator.m_packets; set => replicator.m_packets = value; }
    public ushort m_key;
    public SNet_Player m_owningPlayer;
    public int OffsetIndex { get => replicator.m_packets.Count; }
    public IReplicatorSupplier ReplicatorSupplier { get => replicator.ReplicatorSupplier; set => replicator.ReplicatorSupplier = value; }
    public string name { get => replicator.name; set => replicator.name = value; }
    public ushort Key { get => replicator.Key; set => replicator.Key = value; }
    public SNet_ReplicatorType Type { get => replicator.Type; }
    public bool OwnedByMaster { get => replicator.OwnedByMaster; set => replicator.OwnedByMaster = value; }
    public SNet_Player OwningPlayer { get => replicator.OwningPlayer; set => replicator.OwningPlayer = value; }
    public bool LocallyOwned { get => replicator.LocallyOwned; }
    public byte[] KeyBytes { get => replicator.KeyBytes; set => replicator.KeyBytes = value; }
    // Custom packets
    private List<object> allPackets = new List<object>();
    /// <summary>
    /// Custom packets in the order they were added; the first one marks where the game's packets
    /// end in allPackets.
    /// </summary>
    private List<CustomSNet_Packet> customPackets = new List<CustomSNet_Packet>();
    
    /// <summary>
    /// Callers reach this through GetOrCreateWrapper, which searches by key first. Registration
    /// happens here, and the packets the replicator already holds are copied so their indexes match
    /// their slots in allPackets.
    /// </summary>
    private ReplicatorWrapper (SNet_Replicator replicator) {
        this.replicator = replicator;
        replicators.Add(this);
        
        // Initialize ALL packet array
        for (int i = 0; i < replicator.m_packets.Count; i++)
            allPackets.Add(replicator.m_packets[i]);
    }

    /// <summary>
    /// Reached from RevieveBytesHook; packetIndex picks an entry of allPackets, and that packet,
    /// game or custom, decodes the bytes itself.
    /// </summary>
    public void RevieveBytes(int packetIndex, Il2CppStructArray<byte> bytes)
    {
        // Invalid packet index
        if (packetIndex >= allPackets.Count)
        {
            // Fetch sender
            SNet_Player player = null;
            if (SNet.Replication.TryGetLastSender(ref player, false)) RundownExperimentCoreMain.LogWarning("WARNING : Faulty packet incoming from " + player.NickName + " (Invalid index of " + packetIndex + ")");
            else RundownExperimentCoreMain.LogWarning("WARNING : Faulty packet incoming from " + SNet.Replication.LastSenderID + " (Invalid index of " + packetIndex + ")");
            return;
        }
        
        // Invoke bytes
        object packet = allPackets[packetIndex];
        if (packet is SNet_Packet netPacket)
        {
            netPacket.ReceiveBytes(bytes);
            return;
        }
        if (packet is CustomSNet_Packet customPacket)
            customPacket.ReceiveBytes(bytes);
    }
    
    /// <summary>
    /// Runs in place of the game's AddPacket. The game packet gets the index m_packets.Count, so if
    /// custom packets exist it must take the slot of the first custom packet, with everything after
    /// it moving up one.
    /// </summary>
    public void AddPacket(SNet_Packet packet)
    {
        Console.WriteLine("Adding packet " + packet.GetIl2CppType().FullName);
        packet.Setup(replicator.Cast<IReplicator>(), (byte)m_packets.Count);

        if (customPackets.Count > 0) {
            var customPacket = customPackets[0];

            // customPacket is new packet
            allPackets[customPacket.Index] = packet;
            // Example: [N0, N1, C2, C3] becomes [N0, N1, N, C3, null] after these two lines; the
            // loop then carries C2 into slot 3 and C3 into slot 4, giving [N0, N1, N, C2, C3],
            // with the custom indexes raised to 3 and 4.
            allPackets.Add(null); // add "dummy value" that will be immediately replaced

            object current = customPacket;
            for (int i = customPacket.Index + 1; i < allPackets.Count; i++) {
                // Only custom packets carry an Index of their own here; the displaced entry is
                // carried forward in current until the appended slot is filled.
                if (current is CustomSNet_Packet shiftedPacket) {
                    shiftedPacket.Index++;
                    shiftedPacket.RefreshBytes();
                }

                var next = allPackets[i];
                allPackets[i] = current;
                current = next;
            }        
        }
        m_packets.Add(packet);
        
        StringBuilder names = new StringBuilder();
        StringBuilder indexes = new StringBuilder();
        names.Append("[");
        indexes.Append("[");
        for (int i = 0; i < allPackets.Count; i++) {
            if (i > 0) {
                names.Append(", ");
                indexes.Append(", ");
            }
            
            var entry = allPackets[i];
            if (entry is CustomSNet_Packet customPack) {
                names.Append(customPack.GetType().GenericTypeArguments[0].Name);
                indexes.Append(customPack.Index);
            }
            else if (entry is SNet_Packet netPack) {
                var genericArguments = netPack.GetIl2CppType().GetGenericArguments();
                names.Append(genericArguments.Length > 0 ? genericArguments[0].Name : netPack.GetIl2CppType().Name);
                indexes.Append(netPack.Index);
            }
        }

        names.Append("]");
        indexes.Append("]");
        
        Console.WriteLine("> Current packet list: " + names);
        Console.WriteLine("> Current packet list's indexes: " + indexes);

    }

    public void Despawn()
    {
        replicator.Despawn();
    }

    /// <summary>
    /// Unregisters the wrapper and empties its combined list; it cannot be used afterwards.
    /// </summary>
    public void DespawnCustom()
    {
        replicators.Remove(this);
        replicator = null;
        
        // Clear all packets
        allPackets.Clear();
    }


    //----------------
    // CUSTOM PACKETS
    //----------------


    public void AddCustomPacket(CustomSNet_Packet packet)
    {
        // Get index
        byte packetIndex = (byte)allPackets.Count;
        
        // Set index
        Console.WriteLine("Initialize custom packet: " + packet.GetType().GenericTypeArguments[0].Name + ", index: " + packetIndex);
        // A custom packet takes the slot after every packet already listed; its index travels as a
        // single header byte.
        packet.Setup(this, packetIndex);
        allPackets.Add(packet);
        customPackets.Add(packet);
    }

    public CustomSNet_Packet<T> CreateCustomPacket<T>(Action<T> receiveAction = null, Action<T> validateAction = null) where T : struct, ICustomPacket
    {
        ConsoleDebug.WriteLine("> Create custom packet");
        var packet = CustomSNet_Packet<T>.Create(receiveAction, validateAction);
        
        AddCustomPacket(packet);
        return packet;
    }
    
    //---------
    // PATCHES
    //---------


    private static List<ReplicatorWrapper> replicators = new List<ReplicatorWrapper>();

    // Find existing or create new
    public static ReplicatorWrapper GetOrCreateWrapper(SNet_Replicator replicator)
    {
        // Linear search by Key; any replicator with a matching key gets the existing wrapper, even
        // if it is a different object.
        for (int i = 0; i < replicators.Count; i++)
        {
            var value = replicators[i];
            if (value.Key != replicator.Key)
                continue;
            return value; // get
        }

        return new ReplicatorWrapper(replicator);
    }

    public static bool TryGetWrapper(ushort key, out ReplicatorWrapper wrapper)
    {
        for (int i = 0; i < replicators.Count; i++)
        {
            var value = replicators[i];
            if (value.Key != key)
                continue;
            
            wrapper = value; // get
            return true;
        }
        
        wrapper = null;
        return false;
    }

    /// <summary>
    /// Prefix on SNet_Replicator.AddPacket. Returning false skips the game's method for wrapped
    /// replicators; returning true leaves unwrapped replicators to the game.
    /// </summary>
    private static bool AddPacketHook(SNet_Replicator __instance, SNet_Packet packet)
    {
        for (int i = 0; i < replicators.Count; i++)
        {
            var extension = replicators[i];
            if (extension.Key != __instance.Key)
                continue;
            
            Il2CppSystem.Type type = packet.GetIl2CppType();
            string typeStr;
            if (type.Name == "SNet_Packet`1")
                typeStr = "SNet_Packet<" + type.GetGenericArguments()[0].Name + ">";
            else
                typeStr = type.Name;
            Console.WriteLine("> Recieved AddPacket from IL2CPP Code (" + typeStr + ")");
            extension.AddPacket(packet);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same pattern for incoming bytes: wrapped replicators route them through the combined index
    /// list.
    /// </summary>
    private static bool RevieveBytesHook(SNet_Replicator __instance, int packetIndex, Il2CppStructArray<byte> bytes)
    {
        for (int i = 0; i < replicators.Count; i++)
        {
            var extension = replicators[i];
            if (extension.Key != __instance.Key)
                continue;
            
            ConsoleDebug.WriteLine("> Reveived bytes (replicator owner: " + __instance.OwningPlayer.NickName + ")");
            extension.RevieveBytes(packetIndex, bytes);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only logs the size and the raw bytes; it has no bool result, so it never blocks RecallBytes.
    /// </summary>
    private static void RecallBytesHook(SNet_Replication __instance, Il2CppStructArray<byte> bytes, uint size)
    {
        Console.WriteLine($"> Packet recall (Size: {size})");
        var builder = new StringBuilder();
        builder.Append("Raw bytes: [");
        for (int i = 0; i < bytes.Length; i++) {
            if (i > 0)
                builder.Append(", ");
            builder.Append(bytes[i]);
        }
        builder.Append("]");
        Console.WriteLine(builder.ToString());
    }

    /// <summary>
    /// Has no bool result, so the game's Despawn still runs after the wrapper is removed.
    /// </summary>
    private static void DespawnHook(SNet_Replicator __instance)
    {
        for (int i = 0; i < replicators.Count; i++)
        {
            var extension = replicators[i];
            if (extension.Key != __instance.Key)
                continue;
            
            // Despawn custom packets
            extension.DespawnCustom();
            return;
        }
    }

    internal class CustomSNetPatches : CustomPatch
    {
        public CustomSNetPatches(Harmony harmony) : base(harmony)
        {
        }

        public override void Patch() {
            CreatePatch(typeof(SNet_Replicator), typeof(ReplicatorWrapper), "AddPacket", prefix: nameof(AddPacketHook));
            CreatePatch(typeof(SNet_Replicator), typeof(ReplicatorWrapper), "RevieveBytes", prefix: nameof(RevieveBytesHook));
            CreatePatch(typeof(SNet_Replication), typeof(ReplicatorWrapper), "RecallBytes", prefix: nameof(RecallBytesHook));
            CreatePatch(typeof(SNet_Replicator), typeof(ReplicatorWrapper), "Despawn", prefix: nameof(DespawnHook));
        }
    }
}
