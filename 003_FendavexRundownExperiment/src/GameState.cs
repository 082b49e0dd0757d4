/*
 * Game phases with power-of-two values; InLevelLate and GameEnded each equal the OR of two others.
 */
namespace Fendavex.RundownExperiment
{
	public enum GameState
	{
		None,
		Startup,
		Offline,
		Lobby = 4,
		InLobby = Lobby,
		InLevel = 8,
		AfterLevel = 16,
		InLevelLate = 24,
		Generating = 32,
		ReadyToStopElevatorRide = 64,
		ExpeditionFail = 128,
		ExpeditionSuccess = 256,
		GameEnded = 384
	}
}
