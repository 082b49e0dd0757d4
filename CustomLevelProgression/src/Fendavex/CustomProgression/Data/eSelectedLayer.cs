/*
 * Layer choices, where AllLayers, value 3, comes after the three single layers.
 */
namespace Fendavex.CustomProgression.Data
{
    public enum eSelectedLayer
    {
		MainLayer,
		SecondaryLayer,
		ThirdLayer,
		AllLayers
	}
}
