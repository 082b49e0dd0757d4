// Stand-in for the game's start-up: the states the game passes through from launch to an open lobby, with
// frames ticking between them.
using UnityEngine;

public static class GameBoot
{
    public static void Boot(int framesPerState = 3)
    {
        foreach (var state in new[] { eGameStateName.Offline, eGameStateName.Startup, eGameStateName.NoLobby, eGameStateName.Lobby })
        {
            GameStateManager.ChangeState(state);
            for (int i = 0; i < framesPerState; i++)
            {
                EngineLoop.Tick();
            }
        }
    }
}
