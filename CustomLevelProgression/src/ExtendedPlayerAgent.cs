/*
 * Wraps each PlayerAgent in one ExtendedPlayerAgent, cached by the agent's native pointer, so
 * progression code can reach that agent's progression replicator. TryGet builds the wrapper on the
 * first lookup, and building it also adds its replicator to NET_Replicator's static list. The
 * despawn postfix drops the cache entry, takes the replicator off that list and raises
 * OnDestroyed. A lookup after despawn builds a fresh wrapper with a new replicator.
 */
using System;
using System.Collections.Generic;
using CustomLevelProgression.Networking;
using CustomLevelProgression.Networking.Progression;
using HarmonyLib;
using Player;
using UnityEngine;

namespace CustomLevelProgression
{
    /// <summary>
    /// A player agent with the progression replicator its packets travel on. One exists per agent, from the
    /// first lookup until the agent despawns.
    /// </summary>
    public class ExtendedPlayerAgent
    {
        /// <summary>
        /// Keyed by the native pointer, so every managed wrapper of one agent finds the same entry.
        /// </summary>
        private static readonly Dictionary<IntPtr, ExtendedPlayerAgent> agents = new();

        private readonly PlayerAgent m_agent;

        private ExtendedPlayerAgent(PlayerAgent agent)
        {
            m_agent = agent;
            // The progression replicator reuses the key of the agent's own replicator. Only the
            // packet IDs it holds tell its messages apart from the game's.
            ProgressionReplicator = new NET_ProgressionReplicator(agent.GetReplicator().Key);
        }

        /// <summary>
        /// Null when GetLocalPlayerAgent gives no agent, because TryGet then fails.
        /// </summary>
        public static ExtendedPlayerAgent LocalPlayer => TryGet(PlayerManager.GetLocalPlayerAgent(), out var agent) ? agent : null;

        public ushort GlobalID => m_agent.GlobalID;

        public GameObject gameObject => m_agent.gameObject;

        public Dam_PlayerDamageBase Damage => m_agent.Damage;

        public NET_ProgressionReplicator ProgressionReplicator { get; }

        public event Action OnDestroyed;

        public static bool TryGet(PlayerAgent agent, out ExtendedPlayerAgent extended)
        {
            extended = null;
            if (agent == null)
                return false;

            // The first lookup creates and caches the wrapper. Its constructor registers the
            // replicator, so receiving starts here.
            if (!agents.TryGetValue(agent.Pointer, out extended))
            {
                extended = new ExtendedPlayerAgent(agent);
                agents.Add(agent.Pointer, extended);
            }
            return true;
        }

        [HarmonyPatch(typeof(PlayerAgent), nameof(PlayerAgent.OnDespawn))]
        private static class DespawnHook
        {
            public static void Postfix(PlayerAgent __instance)
            {
                // Only agents that were looked up have an entry. The replicator is detached before
                // OnDestroyed runs.
                if (agents.Remove(__instance.Pointer, out var extended))
                {
                    NET_Replicator.RemoveReplicator(extended.ProgressionReplicator);
                    extended.OnDestroyed?.Invoke();
                }
            }
        }
    }
}
