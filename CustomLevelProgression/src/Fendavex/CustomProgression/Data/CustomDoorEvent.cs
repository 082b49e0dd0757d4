/*
 * Data record for a door event: its type, delay, target zone and layer.
 */
using GameData;
using LevelGeneration;

namespace Fendavex.CustomProgression.Data
{
    public class CustomDoorEvent
    {
        public float Delay { get; set; }

        public eDoorEventType Type { get; set; }

        public eLocalZoneIndex LocalZoneIndex { get; set; }

        public LG_LayerType Layer { get; set; }
    }
}
