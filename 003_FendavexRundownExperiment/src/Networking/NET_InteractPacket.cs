using SNetwork;
using CustomLevelProgression.Networking;
using System;
using System.Runtime.InteropServices;

namespace Fendavex.RundownExperiment.Networking
{
    public class NET_InteractPacket<S, I> : NET_Packet where S : struct where I : struct {
        private INET_StateReplicator<S, I> m_replicator;
        private SNet_ChannelType m_channelType;

        /// <summary>
        /// ID 2 keeps it apart from the state packet's ID 1 when the replicator dispatches.
        /// </summary>
        public NET_InteractPacket(SNet_ChannelType channelType, INET_StateReplicator<S, I> replicator) : base(2) {
            this.m_replicator = replicator;
            this.m_channelType = channelType;
        }

        public override void HandleBytes(byte[] bytes, int offset) {
            I interaction = Activator.CreateInstance<I>();
            int size = Marshal.SizeOf<I>(interaction);
            if (bytes == null || offset < 0 || bytes.Length - offset < size)
                return;
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try {
                Marshal.Copy(bytes, offset, ptr, size);
                interaction = (I)Marshal.PtrToStructure(ptr, interaction.GetType());
            }
            finally {
                Marshal.FreeHGlobal(ptr);
            }
            // Reached only after a full struct was copied and the buffer freed.
            this.AttemptInteract(interaction);
        }

        private void AttemptInteract(I interaction) {
            // Interactions from senders outside the session hub are ignored.
            if (!SNet.Replication.IsLastSenderInSessionHub()) {
                return;
            }
            this.m_replicator.Provider.AttemptInteract(interaction);
        }

        private void Send(I interaction) {
            byte[] bytes = NET.GetBytesFromPacket<I>(interaction, this.m_replicator.Key, base.ID);
            // Addressed only to the master.
            NET.Send(bytes, this.m_channelType, NET.SNetMaster);
        }

        public void InteractWithState(NET_StatePacket<S> statePacket, S newState, I interaction) {
            if (NET.IsMaster) {
                // The master first resends the current state, then OnStateChange sends newState as
                // well and notifies the provider.
                statePacket.Send(statePacket.State);
                statePacket.OnStateChange(false, newState);
                return;
            }
            // A client with no master drops the interaction silently.
            if (!SNet.HasMaster) {
                return;
            }
            this.Send(interaction);
        }
    }
}
