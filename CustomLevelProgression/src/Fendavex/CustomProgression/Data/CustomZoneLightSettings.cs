/*
 * Light settings narrowed to one zone, chosen by its local index.
 */
using GameData;
using UnityEngine;

namespace Fendavex.CustomProgression.Data
{
    public class CustomZoneLightSettings : CustomLightSettings
    {
        public eLocalZoneIndex LocalZoneIndex { get; set; }
    }
}
