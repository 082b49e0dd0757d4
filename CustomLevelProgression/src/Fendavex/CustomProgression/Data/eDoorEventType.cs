/*
 * Door action kinds, with Unlock as the default zero value.
 */
namespace Fendavex.CustomProgression.Data
{
    public enum eDoorEventType
    {
		Unlock,
		Open,
		ActivateChainedPuzzle
	}
}
