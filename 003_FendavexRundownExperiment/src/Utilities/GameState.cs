namespace Fendavex.RundownExperiment.Utilities
{
    /// <summary>
    /// The Game States
    /// </summary>
    public enum GameState
    {
        /// <summary>
        /// Some members are documented by the name of the state they match.
        /// </summary>
        Inactive,
        /// <summary>
        /// _GAME_STARTING
        /// </summary>
        Startup,
        /// <summary>
        /// __GAME_OFFLINE
        /// </summary>
        Offline,
        /// <summary>
        /// The members after this follow the game's own state order, so the order should not be
        /// changed.
        /// </summary>
        FakeLobby,
        NoLobby,
        /// <summary>
        /// __GAME_LOBBY
        /// </summary>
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
}
