/*
 * A network packet that carries a pB2TerminalPuzzleState and is registered on the master player's
 * progression replicator. GetOrCreate reuses the packet already registered there, or builds one
 * whose ID is one above the highest existing packet ID. Send runs only on the master and
 * serializes the state under the master's replicator key. Receivers unmarshal it in HandleBytes,
 * and OnReceive applies it to the B2TerminalPuzzle on the terminal whose SyncID matches.
 */
using CustomLevelProgression;
using CustomLevelProgression.Networking;
using CustomLevelProgression.Networking.Progression;
using Fendavex.CustomTerminalPuzzles;
using Fendavex.RundownExperiment.Objectives.B2;
using Fendavex.RundownExperiment.Utilities;
using SNetwork;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Fendavex.RundownExperiment.Networking
{
    public class NET_B2TerminalPuzzleStatePacket : NET_Packet
    {
        /// <summary>
        /// Replicator this packet registered itself on at construction.
        /// </summary>
        public NET_ProgressionReplicator Replicator { get; set; }

        /// <summary>
        /// The chained constructor dereferences master, so this requires GetMaster to return an
        /// agent.
        /// </summary>
        private NET_B2TerminalPuzzleStatePacket() : this(GetMaster()) { }

        /// <summary>
        /// The ID is computed before the body registers this packet, so it does not count itself.
        /// </summary>
        private NET_B2TerminalPuzzleStatePacket(ExtendedPlayerAgent master) : base(GetIDPlusOneOnPlayer(master))
        {
            Replicator = master.ProgressionReplicator;
            // Registering here is what lets TryGetPacket return this instance on later GetOrCreate
            // calls.
            master.ProgressionReplicator.AddPacket(this);
        }

        /// <summary>
        /// Returns null when no master agent is available, and never creates a second packet for
        /// the same replicator.
        /// </summary>
        public static NET_B2TerminalPuzzleStatePacket GetOrCreate()
        {
            var master = GetMaster();
            if (master == null)
                return null;

            if (master.ProgressionReplicator.TryGetPacket(out NET_B2TerminalPuzzleStatePacket packet))
            {
                return packet;
            }
            return new NET_B2TerminalPuzzleStatePacket(master);
        }
        /// <summary>
        /// Payloads shorter than the struct size are dropped before any unmanaged copy.
        /// </summary>
        public override void HandleBytes(byte[] bytes, int offset)
        {
            // A default instance is used only to get the struct's unmanaged size.
            pB2TerminalPuzzleState puzzleState = default;
            int size = Marshal.SizeOf(puzzleState);
            // Rejects null or out-of-range input; e.g. with a size of 8, a 10-byte array at offset
            // 4 leaves 6 bytes and is dropped.
            if (bytes == null || offset < 0 || bytes.Length - offset < size)
                return;
            // OnReceive runs inside the try, so the unmanaged buffer is freed even if the handler
            // throws.
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(bytes, offset, ptr, size);

                puzzleState = (pB2TerminalPuzzleState)Marshal.PtrToStructure(ptr, puzzleState.GetType());
                Debug.LogWarning("Received b2 terminal puzzle state");
                OnReceive(puzzleState);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        public void OnReceive(pB2TerminalPuzzleState puzzleState)
        {
            // Linear scan that stops at the first SyncID match; an unknown terminal ID is ignored.
            foreach (ExtendedTerminal t in ExtendedTerminal.GetExtendedTerminals())
            {
                if (t.SyncID == puzzleState.terminalID)
                {
                    B2TerminalPuzzle puzzle = t.Puzzle as B2TerminalPuzzle;
                    if (puzzle != null)
                    {
                        // Passes the puzzle's current state as the old state and the received one
                        // as the new state.
                        puzzle.OnChangeState(puzzle.CurrentState, puzzleState, false);
                    }
                    break;
                }
            }
        }

        public void Send(pB2TerminalPuzzleState state)
        {
            // Only the master sends, and it routes the packet under its own player agent's
            // replicator key.
            if (NET.IsMaster)
            {
                var bytes = NET.GetBytesFromPacket(state, NET.SNetMaster.PlayerAgent.GetReplicator().Key, ID);
                NET.Send(bytes, SNetwork.SNet_ChannelType.GameNonCritical);
            }
            else
            {
                Debug.LogError("Attempting to update state when not the master.");
            }
        }

        /// <summary>
        /// Next free ID on the player's replicator, e.g. existing IDs 1, 2 and 5 give 6, and an
        /// empty list gives 1. A null player gives 0. Byte arithmetic wraps, so a highest ID of 255
        /// yields 0.
        /// </summary>
        private static byte GetIDPlusOneOnPlayer(ExtendedPlayerAgent player)
        {
            if (player != null)
            {
                byte ID = 0;
                foreach (NET_Packet packet in player.ProgressionReplicator.packets)
                {
                    ID = Math.Max(ID, packet.ID);
                }
                ID++;
                return ID;
            }
            return 0;
        }

        private static ExtendedPlayerAgent GetMaster()
        {
            // A null master agent passes null to TryGet.
            if (ExtendedPlayerAgent.TryGet(NET.SNetMaster.PlayerAgent?.TryCast<Player.PlayerAgent>(), out ExtendedPlayerAgent agent))
            {
                return agent;
            }
            return null;
        }
    }
}
