/*
 * Groups the door, intel and light event lists that a ProgressionInfoData entry carries as
 * EventsOnMet.
 */
using System.Collections.Generic;

namespace Fendavex.CustomProgression.Data
{
    public class CustomLevelEvents
    {
        public List<CustomDoorEvent> DoorEvents { get; set; }

        public List<CustomIntelEvent> IntelEvents { get; set; }

        public List<CustomLightEvent> LightEvents { get; set; }

    }

    
}
