// Stand-in for the game's state machine (global namespace): states change through GameStateManager so that
// each GS_*.Enter/Exit runs, and the current state's Update runs every frame.
using System.Collections.Generic;
using UnityEngine;

public enum eGameStateName
{
    Offline,
    Startup,
    NoLobby,
    Lobby,
    Generating,
    InLevel
}

public class GS_Base
{
    public virtual void Enter() { }

    public virtual void Exit() { }

    public virtual void Update() { }
}

public class GS_Offline : GS_Base
{
    public override void Enter() { }

    public override void Exit() { }
}

public class GS_Startup : GS_Base
{
    public override void Enter() { }

    public override void Exit() { }
}

public class GS_NoLobby : GS_Base
{
    public override void Enter() { }

    public override void Exit() { }
}

public class GS_Lobby : GS_Base
{
    public override void Enter() { }

    public override void Exit() { }
}

public class GS_Generating : GS_Base
{
    public override void Enter() { }

    public override void Exit() { }
}

public class GS_InLevel : GS_Base
{
    public override void Enter() { }

    public override void Exit() { }
}

public class GameStateManager : MonoBehaviour
{
    private static readonly Dictionary<eGameStateName, GS_Base> states = new()
    {
        [eGameStateName.Offline] = new GS_Offline(),
        [eGameStateName.Startup] = new GS_Startup(),
        [eGameStateName.NoLobby] = new GS_NoLobby(),
        [eGameStateName.Lobby] = new GS_Lobby(),
        [eGameStateName.Generating] = new GS_Generating(),
        [eGameStateName.InLevel] = new GS_InLevel()
    };

    public static GameStateManager Current { get; private set; }

    public static eGameStateName CurrentStateName { get; private set; }

    public static GS_Base CurrentState => states[CurrentStateName];

    public eGameStateName m_nextState;

    /// <summary>
    /// Exits the current state and enters the next one.
    /// </summary>
    public static void ChangeState(eGameStateName nextState)
    {
        if (Current == null)
        {
            Current = new GameObject(nameof(GameStateManager)).AddComponent<GameStateManager>();
        }
        else
        {
            Current.m_nextState = nextState;
            CurrentState.Exit();
        }
        CurrentStateName = nextState;
        CurrentState.Enter();
    }

    private void Update() => CurrentState.Update();
}
