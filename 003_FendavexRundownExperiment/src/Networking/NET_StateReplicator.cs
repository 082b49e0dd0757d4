/*
 * A state replicator keyed by a ushort that owns one state packet and one interaction packet and
 * routes incoming bytes to them. A message is read as a 2-byte key, then a 1-byte packet ID, then
 * the struct. ShouldHandlePacket accepts the message when the key matches and moves the offset
 * past the key. OnReceiveBytes reads the ID and hands the rest to the matching packet. State and
 * interaction calls are forwarded to the packets, and the packets report back to Provider.
 */
using CustomLevelProgression.Networking;
using SNetwork;
using System;
using UnhollowerBaseLib;

namespace Fendavex.RundownExperiment.Networking
{
    public class NET_StateReplicator<S, I> : NET_Replicator, INET_StateReplicator<S, I> where S : struct where I : struct
    {
        private INET_StateReplicatorProvider<S, I> m_provider;

        private ushort m_key;

        private NET_StatePacket<S> m_statePacket;

        private NET_InteractPacket<S, I> m_interactPacket;

        public INET_StateReplicatorProvider<S, I> Provider
        {
            get => this.m_provider;
        }

        public override ushort Key => this.m_key;

        public S State
        {
            get => this.m_statePacket.State;
            set => this.m_statePacket.State = value;
        }

        /// <summary>
        /// Both explicit interface views return the same provider.
        /// </summary>
        INET_StateReplicatorProvider<S> INET_StateReplicator<S>.Provider => this.Provider;

        INET_StateReplicatorProvider INET_StateReplicator.Provider => this.Provider;

        /// <summary>
        /// The packets get this replicator so they can read Key and Provider; state starts at
        /// default(S).
        /// </summary>
        public NET_StateReplicator(SNet_ChannelType interactChannel, SNet_ChannelType stateChannel, ushort key, INET_StateReplicatorProvider<S, I> provider)
        {
            m_provider = provider;
            m_key = key;
            m_statePacket = new NET_StatePacket<S>(stateChannel, this, default);
            m_interactPacket = new NET_InteractPacket<S, I>(interactChannel, this);
        }

        public override bool ShouldHandlePacket(Il2CppStructArray<byte> bytes, ref int offset)
        {
            // Needs two bytes from offset for the key, e.g. a 1-byte array at offset 0 is
            // rejected.
            if (bytes.Length < 2 + offset)
                return false;

            // Read in machine byte order, as BitConverter does.
            ushort key = BitConverter.ToUInt16(bytes, offset);
            if (key != Key)
                return false;

            // The offset moves only on a match, so the caller continues reading at the packet ID.
            offset += 2;

            return true;
        }

        public override void OnReceiveBytes(Il2CppStructArray<byte> bytes, int offset = 0)
        {
            // Converts to a managed array and reuses the byte[] overload.
            OnReceiveBytes((byte[])bytes, offset);
        }

        public void OnReceiveBytes(byte[] bytes, int offset = 0)
        {
            // The first byte after the key selects the packet: 2 is interaction, 1 is state, and
            // any other value is ignored.
            byte packetID = bytes[offset];
            offset += 1;

            if (m_interactPacket.ID == packetID)
            {
                m_interactPacket.HandleBytes(bytes, offset);
            }
            else if (m_statePacket.ID == packetID)
            {
                m_statePacket.HandleBytes(bytes, offset);
            }
        }

        public void InteractWithState(S newState, I interaction) => m_interactPacket.InteractWithState(m_statePacket, newState, interaction);

        public void SetStateUnsynced(S state) => m_statePacket.SetStateUnsynced(state);

        public void OnStateChange(bool isRecall, S newState) => m_statePacket.OnStateChange(isRecall, newState);

        public void OnStateChange_Master(S newState) => m_statePacket.OnStateChange_Master(newState);
    }
}
