/*
 * Holds the replicated state S for a replicator and serializes it as packet ID 1. Changing state
 * through State or OnStateChange on the master sends the new state first, then stores it and tells
 * the provider the old and new values. Clients apply received state only when the master sent it.
 * Those updates go through the same OnStateChange path, which does not resend on a non-master.
 * SetStateUnsynced replaces the value without sending or notifying.
 */
using CustomLevelProgression.Networking;
using SNetwork;
using System;
using System.Runtime.InteropServices;

namespace Fendavex.RundownExperiment.Networking
{
    public class NET_StatePacket<S> : NET_Packet where S : struct
    {
        private INET_StateReplicator<S> m_replicator;

        /// <summary>
        /// Last applied state; starts as the constructor's defaultState.
        /// </summary>
        private S m_currentState;

        private SNet_ChannelType m_channelType;

        public S State
        {
            get => this.m_currentState;
            // Setting goes through OnStateChange, so on the master it is broadcast and the
            // provider is notified.
            set => this.OnStateChange(false, value);
        }

        /// <summary>
        /// ID 1 is the byte the replicator matches to route incoming state bytes here.
        /// </summary>
        public NET_StatePacket(SNet_ChannelType channelType, INET_StateReplicator<S> replicator, S defaultState = default(S)) : base(1)
        {
            this.m_channelType = channelType;
            this.m_replicator = replicator;
            this.m_currentState = defaultState;
        }

        public override void HandleBytes(byte[] bytes, int offset)
        {
            S newState = Activator.CreateInstance<S>();
            int size = Marshal.SizeOf<S>(newState);
            // Input too short for one S struct is ignored and the state stays unchanged.
            if (bytes == null || offset < 0 || bytes.Length - offset < size)
            {
                return;
            }
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(bytes, offset, ptr, size);
                newState = (S)Marshal.PtrToStructure(ptr, newState.GetType());
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            this.OnStateChangeReceive(newState);
        }

        private void OnStateChangeReceive(S state)
        {
            // State from anyone but the master is discarded.
            if (!SNet.Replication.IsLastSenderMaster())
            {
                return;
            }
            this.OnStateChange(false, state);
        }

        internal void Send(S newState)
        {
            byte[] bytes = NET.GetBytesFromPacket<S>(newState, this.m_replicator.Key, base.ID);
            NET.Send(bytes, this.m_channelType);
        }

        /// <summary>
        /// Silent overwrite: no send and no provider callback.
        /// </summary>
        public void SetStateUnsynced(S state) => this.m_currentState = state;

        /// <summary>
        /// A recall never sends, even on the master; the flag is passed on to the provider.
        /// </summary>
        public void OnStateChange(bool isRecall, S newState)
        {
            if (!isRecall && NET.IsMaster)
            {
                this.Send(newState);
            }
            // The old value is captured before overwriting so the provider gets both.
            S oldState = this.m_currentState;
            this.m_currentState = newState;
            this.m_replicator.Provider.OnStateChange(oldState, newState, isRecall);
        }

        public void OnStateChange_Master(S newState)
        {
            // Calls on non-master machines are ignored.
            if (!NET.IsMaster)
            {
                return;
            }
            this.OnStateChange(false, newState);
        }
    }
}
