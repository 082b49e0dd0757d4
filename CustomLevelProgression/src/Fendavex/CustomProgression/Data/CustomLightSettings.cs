/*
 * Base light settings, which CustomZoneLightSettings extends with a zone index. Besides intensity,
 * color and an animator flag, it carries a light state, a fade duration and a state for fade
 * completion.
 */
using UnityEngine;

namespace Fendavex.CustomProgression.Data
{
    // Holds required states for light colors, types, intensity, etc.
    public class CustomLightSettings
    {
        public LightIntensitySettings IntensitySettings { get; set; }

        public bool DisableLightAnimators { get; set; }

        public LightColorSettings ColorSettings { get; set; }

        public uint LightState { get; set; }
        public float FadeDuration { get; set; }
        public uint StateOnFadeComplete { get; set; }
    }

   
}
