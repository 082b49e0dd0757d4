/*
 * Expedition identifiers, with Unknown at -1, None at 0 and A1 at 1.
 */
namespace Fendavex.RundownExperiment
{
	public enum CurrentExpedition
	{
		Unknown = -1,
		None,
		A1,
		A2,
		B1,
		B2,
		B3,
		C1,
		C2,
		D1,
		D2,
		E1
	}
}
