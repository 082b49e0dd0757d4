// Stand-in for the game's elevator and its cargo, the lobby manager and Steam's local player (global, SNetwork).
public class ElevatorCargoCage : UnityEngine.MonoBehaviour
{
    public UnityEngine.Transform[] m_itemsToMoveToCargo = new UnityEngine.Transform[0];

    public void SpawnObjectiveItemsInLandingArea() { }
}

public class ElevatorCage : UnityEngine.MonoBehaviour
{
    public bool m_cargoArmExtended;

    public void ExtendCargoArm() => m_cargoArmExtended = true;

    public void RetractCargoArm() => m_cargoArmExtended = false;
}

/// <summary>
/// Records which seeded draws were taken, by tag.
/// </summary>
public class LG_SeedDebugger : UnityEngine.MonoBehaviour
{
    public readonly System.Collections.Generic.List<string> m_grabs = new();

    public void RegisterFloatValueGrab(string tag) => m_grabs.Add(tag);

    public void RegisterFloatRangeGrab(string tag) => m_grabs.Add(tag);

    public void RegisterIntRangeGrab(string tag) => m_grabs.Add(tag);
}

public class SteamManager
{
    public static ulong LocalPlayerID = 1;
}

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
    }

    public static class SteamUser
    {
        /// <summary>
        /// Returns SteamManager.LocalPlayerID, which is 1 unless it is set, without asking any
        /// Steam client; in Steamworks this call asks the running client for the logged-in user's
        /// ID.
        /// </summary>
        public static CSteamID GetSteamID() => new() { m_SteamID = SteamManager.LocalPlayerID };
    }
}

namespace LevelGeneration
{
    public static class LG_LevelInteractionManager
    {
        /// <summary>
        /// The items the level's terminals list.
        /// </summary>
        public static Il2CppSystem.Collections.Generic.Dictionary<System.IntPtr, iTerminalItem> GetAllTerminalInterfaces()
        {
            var items = new Il2CppSystem.Collections.Generic.Dictionary<System.IntPtr, iTerminalItem>();
            foreach (var item in UnityEngine.Object.FindObjectsOfType<iTerminalItem>())
            {
                items[item.Pointer] = item;
            }
            return items;
        }
    }
}

namespace SNetwork
{
    public class SNet_LobbyManager : UnityEngine.MonoBehaviour
    {
        public SNet_Lobby Lobby => SNet.Lobby;
    }

    public enum E_NetworkErrorCodes
    {
        None
    }
}

