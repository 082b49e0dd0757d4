// Stand-in for the game's start-up: the local player and its agent, then the states the game passes through
// from launch to an open lobby that the local player joins, with frames ticking between them. The game asks for
// its startup page, loads its asset shards and readies the item spawner, the main menu places the rundown page,
// then the lobby opens.
using AssetShards;
using CellMenu;
using GameData;
using Player;
using SNetwork;
using UnityEngine;

public static class GameBoot
{
    public static void Boot(int framesPerState = 3)
    {
        var agent = new GameObject("LocalPlayerAgent").AddComponent<PlayerAgent>();
        agent.PlayerData = new PlayerDataBlock();
        agent.Setup(SNet.LocalPlayer);
        PlayerManager.m_localPlayerAgent = agent;

        foreach (var state in new[] { eGameStateName.Startup, eGameStateName.Offline, eGameStateName.NoLobby, eGameStateName.Lobby })
        {
            GameStateManager.ChangeState(state);
            if (state == eGameStateName.Startup)
            {
                FocusStateManager.EnterMenu(eCM_MenuPage.Startup);
            }
            if (state == eGameStateName.Offline)
            {
                AssetShardManager.OnSharedAsssetLoaded?.Invoke();
                AssetShardManager.OnEnemyAssetsLoaded?.Invoke();
                AssetShardManager.OnStartupAssetsLoaded?.Invoke();
                ItemSpawnManager.ReadyToSpawnItems = true;
            }
            if (state == eGameStateName.NoLobby)
            {
                new GameObject("Rundown").AddComponent<CM_PageRundown_New>().PlaceRundown();
            }
            if (state == eGameStateName.Lobby)
            {
                SNet.Lobby = new SNet_Lobby();
                SNet.Lobby.PlayerJoined(SNet.LocalPlayer);
            }
            Frames(framesPerState);
        }
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.Tick();
        }
    }
}
