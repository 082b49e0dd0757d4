using System.Collections.Generic;
using HarmonyLib;
using SNetwork;
using UnhollowerBaseLib;

namespace CustomLevelProgression.Networking
{
    /// <summary>
    /// Receives the bytes sent under its key. Added replicators see every incoming message before the game's own
    /// replication; one that handles it keeps it from the game.
    /// </summary>
    public abstract class NET_Replicator
    {
        private static readonly List<NET_Replicator> replicators = new();

        public abstract ushort Key { get; }

        /// <summary>
        /// True when the bytes are for this replicator; offset is then moved past the key.
        /// </summary>
        public abstract bool ShouldHandlePacket(Il2CppStructArray<byte> bytes, ref int offset);

        public abstract void OnReceiveBytes(Il2CppStructArray<byte> bytes, int offset = 0);

        public static void AddReplicator(NET_Replicator replicator) => replicators.Add(replicator);

        public static void RemoveReplicator(NET_Replicator replicator) => replicators.Remove(replicator);

        [HarmonyPatch(typeof(SNet_Replication), nameof(SNet_Replication.ReceiveBytes))]
        private static class ReceiveHook
        {
            public static bool Prefix(Il2CppStructArray<byte> bytes)
            {
                foreach (var replicator in replicators.ToArray())
                {
                    int offset = 0;
                    if (replicator.ShouldHandlePacket(bytes, ref offset))
                    {
                        replicator.OnReceiveBytes(bytes, offset);
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
