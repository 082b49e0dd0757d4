/*
 * One light change, which ProgressionDataBlock indexes by persistentID and
 * ProgressionLightController applies: a delay, an animator flag, then a FadeDuration fade toward
 * the intensity and color settings.
 */
using UnityEngine;

namespace Fendavex.CustomProgression.Data
{
    public class CustomLightData
    {
        public float Delay { get; set; }

        public LightIntensitySettings IntensitySettings { get; set; }

        public bool LightAnimatorsEnabled { get; set; }

        public LightColorSettings ColorSettings { get; set; }

        public float FadeDuration { get; set; }
        public uint IDToSwitchOnFadeComplete { get; set; }

        public string name { get; set; }
        public uint persistentID { get; set; }

    }
}
