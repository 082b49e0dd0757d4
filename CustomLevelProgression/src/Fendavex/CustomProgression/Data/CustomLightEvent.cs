/*
 * Light event data: a delay, a selected layer, settings for that whole layer, and a list of
 * per-zone overrides.
 */
using System.Collections.Generic;

namespace Fendavex.CustomProgression.Data
{
    public class CustomLightEvent
    {
        public float Delay { get; set; }

        public eSelectedLayer Layer { get; set; }

        public CustomLightSettings LayerSettings { get; set; }

        public List<CustomZoneLightSettings> ZoneOverrideSettings { get; set; }
    }
}
