/*
 * Stores a player's network lookup ID so that the same player can be found again later, either as
 * a lobby network player or as an in-level agent. Each constructor keeps only the ID, and stores 0
 * when the player or its owner is null. Both properties search live lists on every read and return
 * null when no entry matches.
 */
using Player;
using SNetwork;
using UnityEngine;

namespace Fendavex.RundownExperiment
{
    public class PlayerInfo
    {
        /// <summary>
        /// Found on the first NetPlayer read and shared by all instances; while no lobby manager
        /// exists, the search repeats on later reads.
        /// </summary>
        private static SNet_LobbyManager manager;

        private readonly ulong lookup;

        public ulong ID
        {
            get
            {
                return lookup;
            }
        }

        public SNet_Player NetPlayer
        {
            get
            {
                if (manager == null)
                    manager = Object.FindObjectOfType<SNet_LobbyManager>();
                var lobby = manager?.Lobby;
                var players = lobby?.Players;
                if (players != null)
                {
                    for (int x = 0; x < players.Count; x++)
                    {
                        var element = players[x];
                        if (element != null && element.Lookup == lookup)
                        {
                            return element;
                        }
                    }
                }

                return null;
            }
        }

        public PlayerAgent Player
        {
            get
            {
                var localPlayers = PlayerManager.PlayerAgentsInLevel;
                if (localPlayers != null)
                {
                    for (int x = 0; x < localPlayers.Count; x++)
                    {
                        var element = localPlayers[x];
                        // Matches the agent's owner lookup, which is the same ID that the
                        // SNet_Player constructor stores.
                        if (element != null && element.Owner.Lookup == lookup)
                        {
                            return element;
                        }
                    }
                }
                return null;
            }
        }
        public PlayerInfo(PlayerAgent player)
        {
            lookup = player?.Owner?.Lookup ?? 0;
        }
        public PlayerInfo(SNet_Player player)
        {
            lookup = player?.Lookup ?? 0;
        }

    }
}
