using System;
using System.Collections.Generic;
using System.Linq;
using UnhollowerBaseLib;

namespace CustomLevelProgression.Networking.Progression
{
    /// <summary>
    /// A player agent's replicator for progression packets, under the key of the agent's own replicator. It takes
    /// only the packet IDs added to it, so the agent's game packets go on to the game.
    /// </summary>
    public class NET_ProgressionReplicator : NET_Replicator
    {
        private readonly ushort m_key;

        public readonly List<NET_Packet> packets = new();

        public NET_ProgressionReplicator(ushort key)
        {
            m_key = key;
            AddReplicator(this);
        }

        public override ushort Key => m_key;

        public void AddPacket(NET_Packet packet) => packets.Add(packet);

        public bool TryGetPacket<T>(out T packet) where T : NET_Packet
        {
            packet = packets.OfType<T>().FirstOrDefault();
            return packet != null;
        }

        public override bool ShouldHandlePacket(Il2CppStructArray<byte> bytes, ref int offset)
        {
            if (bytes.Length < offset + 3 || BitConverter.ToUInt16(bytes, offset) != m_key)
                return false;

            byte id = bytes[offset + 2];
            if (!packets.Any(p => p.ID == id))
                return false;

            offset += 2;
            return true;
        }

        public override void OnReceiveBytes(Il2CppStructArray<byte> bytes, int offset = 0)
        {
            byte id = bytes[offset];
            packets.Find(p => p.ID == id).HandleBytes(bytes, offset + 1);
        }
    }
}
