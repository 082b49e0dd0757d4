/*
 * Intensity change that sets, adds or multiplies; applied only when Enabled is true.
 */
namespace Fendavex.CustomProgression.Data
{
    public class LightIntensitySettings
    {
        public eIntensityOperation Operation { get; set; }

        public float Intensity { get; set; }

        public bool Enabled { get; set; }
    }
}
