/*
 * A Unity component that compares the lobby's current player lookups with the list it kept from
 * earlier, once per frame, and reports each join and leave to the console. The lobby manager and
 * the lobby are found lazily and cached, so nothing happens until both exist. Start must run
 * before Update, because Start creates the known-player list.
 */
using SNetwork;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fendavex.RundownExperiment
{

    public class PlayerLobbyChecker : MonoBehaviour
    {
        private static SNet_LobbyManager manager;
        private SNet_Lobby lobby;

        private List<ulong> oldPlayers; 

        public PlayerLobbyChecker(IntPtr value) : base(value)
        {
        }

        private void Start()
        {
            oldPlayers = new List<ulong>();
        }

        private void Update()
        {
            if (manager == null)
            {
                manager = GameObject.FindObjectOfType<SNet_LobbyManager>();

                if (manager == null)
                    return;
            }

            if (lobby == null)
            {
                lobby = manager.Lobby;

                if (lobby == null)
                    return;
            }

            var currentPlayers = lobby.Players;

            // Runs parallel to oldPlayers: entry y becomes true once player y is seen this frame.
            // Newly added players get true, so the same pass does not remove them.
            List<bool> stillPresent = new List<bool>();

            for(int x = 0; x < oldPlayers.Count; x++)
                stillPresent.Add(false);
            

            // checks who joined.
            for (int x = 0; x < currentPlayers.Count; x++)
            {
                var id = currentPlayers[x].Lookup;

                bool alreadyKnown = false;
                for (int y = 0; y < oldPlayers.Count; y++)
                {
                    if (oldPlayers[y] == id)
                    {
                        alreadyKnown = true;
                        stillPresent[y] = true;
                        break;
                    }
                    
                }

                if (!alreadyKnown)
                {
                    oldPlayers.Add(id);
                    stillPresent.Add(true);
                    OnPlayerStateChange(id, true);
                }
            }
            

            // check who left.

            int increment = 1;
            // Removing at x shifts the next entry into x, so increment 0 makes the loop test that
            // index again. For example, flags [false, false, true] remove both stale entries and
            // then keep the third.
            for (int x = 0; x < stillPresent.Count; x += increment, increment = 1)
            {
                if (!stillPresent[x])
                {
                    OnPlayerStateChange(oldPlayers[x], false);
                    oldPlayers.RemoveAt(x);
                    stillPresent.RemoveAt(x);
                    increment = 0; // prevents skipping checks (should there be multiple players to remove)
                }
            }
                
        }

        private void OnPlayerStateChange(ulong id, bool joined)
        {
            System.Console.WriteLine($"Player with id '{id}' " + (joined ? "joined" : "left"));
        }


    }
}
