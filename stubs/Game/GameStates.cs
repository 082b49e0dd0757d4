// Stand-in for the game's state machine (global namespace): states change through GameStateManager so that
// each GS_*.Enter/Exit runs, and the current state's Update runs every frame.
using System.Collections.Generic;
using UnityEngine;

public enum eGameStateName
{
    Startup,
    Offline,
    FakeLobby,
    NoLobby,
    Lobby,
    Generating,
    ReadyToStopElevatorRide,
    StopElevatorRide,
    ReadyToStartLevel,
    InLevel,
    AfterLevel,
    Slim,
    CaptureRecall,
    ExpeditionSuccess,
    ExpeditionFail,
    ExpeditionAbort
}

public class GS_Base
{
    public virtual void Enter() { }

    public virtual void Exit() { }

    public virtual void Update() { }

    /// <summary>
    /// The local player's networking is ready from the main menu on.
    /// </summary>
    public bool PlayerHasNetworkReadyToEnterLobby(ref SNetwork.E_NetworkErrorCodes errorCode) => GameStateManager.CurrentStateName >= eGameStateName.NoLobby;
}

public class GS_Startup : GS_Base
{
    public override void Enter() { }

    public override void Exit() { }
}

public class GS_Offline : GS_Base
{
    public override void Enter() { }

    public override void Exit() { }
}

public class GS_FakeLobby : GS_Base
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
    /// <summary>
    /// In this stub only Lobby and InLevel do anything on Enter, by toggling
    /// RundownManager.ExpeditionIsStarted; every other state's Enter and Exit is empty.
    /// </summary>
    public override void Enter() => RundownManager.ExpeditionIsStarted = false;

    public override void Exit() { }
}

public class GS_Generating : GS_Base
{
    public override void Enter() { }

    public override void Exit() { }
}

public class GS_ReadyToStopElevatorRide : GS_Base
{
    public override void Enter() { }

    public override void Exit() { }
}

public class GS_StopElevatorRide : GS_Base
{
    public override void Enter() { }

    public override void Exit() { }
}

public class GS_ReadyToStartLevel : GS_Base
{
    public override void Enter() { }

    public override void Exit() { }
}

public class GS_InLevel : GS_Base
{
    public override void Enter() => RundownManager.ExpeditionIsStarted = true;

    public override void Exit() { }
}

public class GS_AfterLevel : GS_Base
{
    public override void Enter() { }

    public override void Exit() { }
}

public class GS_Slim : GS_Base
{
    public override void Enter() { }

    public override void Exit() { }
}

public class GS_CaptureRecall : GS_Base
{
    public override void Enter() { }

    public override void Exit() { }
}

public class GS_ExpeditionSuccess : GS_Base
{
    public override void Enter() { }

    public override void Exit() { }
}

public class GS_ExpeditionFail : GS_Base
{
    public override void Enter() { }

    public override void Exit() { }
}

public class GS_ExpeditionAbort : GS_Base
{
    public override void Enter() { }

    public override void Exit() { }
}

public class GameStateManager : MonoBehaviour
{
    private static readonly Dictionary<eGameStateName, GS_Base> states = new()
    {
        [eGameStateName.Startup] = new GS_Startup(),
        [eGameStateName.Offline] = new GS_Offline(),
        [eGameStateName.FakeLobby] = new GS_FakeLobby(),
        [eGameStateName.NoLobby] = new GS_NoLobby(),
        [eGameStateName.Lobby] = new GS_Lobby(),
        [eGameStateName.Generating] = new GS_Generating(),
        [eGameStateName.ReadyToStopElevatorRide] = new GS_ReadyToStopElevatorRide(),
        [eGameStateName.StopElevatorRide] = new GS_StopElevatorRide(),
        [eGameStateName.ReadyToStartLevel] = new GS_ReadyToStartLevel(),
        [eGameStateName.InLevel] = new GS_InLevel(),
        [eGameStateName.AfterLevel] = new GS_AfterLevel(),
        [eGameStateName.Slim] = new GS_Slim(),
        [eGameStateName.CaptureRecall] = new GS_CaptureRecall(),
        [eGameStateName.ExpeditionSuccess] = new GS_ExpeditionSuccess(),
        [eGameStateName.ExpeditionFail] = new GS_ExpeditionFail(),
        [eGameStateName.ExpeditionAbort] = new GS_ExpeditionAbort()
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
        // On the first call only the manager object is created. The default Startup state is not
        // exited, m_nextState is left unset, and then nextState is entered.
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

    /// <summary>
    /// This runs once per frame, and only after a first ChangeState has created the manager object.
    /// </summary>
    private void Update() => CurrentState.Update();
}
