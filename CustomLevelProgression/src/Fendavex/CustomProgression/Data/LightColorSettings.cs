/*
 * Target light color; ProgressionLightController fades to it only when Enabled is true.
 */
using UnityEngine;

namespace Fendavex.CustomProgression.Data
{
    public class LightColorSettings
    {
        public Color Color { get; set; }

        public bool Enabled { get; set; }
    }
}
