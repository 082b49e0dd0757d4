/*
 * Puzzle state names numbered from 0, with None as the default value.
 */
namespace Fendavex.RundownExperiment.TerminalPuzzles
{
	public enum C1RStateName
	{
		None,
		Startup,
		Waves,
		VerifyAndUpload
	}
}
