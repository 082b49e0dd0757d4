// Stand-in for the game's networking (SNetwork): the local player, who is the lobby's master, the lobby's
// players, and the player events the game raises.
using System.Collections.Generic;

namespace SNetwork
{
    public enum SNet_PlayerEvent
    {
        PLAYER_ENTERED_LOBBY
    }

    public enum SNet_PlayerEventReason
    {
        None
    }

    public class SNet_Player
    {
        public bool IsLocal;

        public bool IsMaster;

        public int CharacterIndex;
    }

    public class SNet_Lobby
    {
        public readonly List<SNet_Player> Players = new();

        public void PlayerJoined(SNet_Player player)
        {
            Players.Add(player);
            SNet_GlobalManager.OnPlayerEvent(player, SNet_PlayerEvent.PLAYER_ENTERED_LOBBY, SNet_PlayerEventReason.None);
        }
    }

    public static class SNet
    {
        public static SNet_Player LocalPlayer = new() { IsLocal = true, IsMaster = true };

        public static SNet_Lobby Lobby;

        public static bool IsMaster => LocalPlayer.IsMaster;
    }

    public class SNet_GlobalManager
    {
        public static void OnPlayerEvent(SNet_Player player, SNet_PlayerEvent playerEvent, SNet_PlayerEventReason reason) { }
    }
}
