/*
 * How an intensity value is applied: replaced, added to, or multiplied.
 */
namespace Fendavex.CustomProgression.Data
{
    public enum eIntensityOperation
    {
		Set,
		AddToIntensity,
		MultiplyByIntensity,
	}
}
