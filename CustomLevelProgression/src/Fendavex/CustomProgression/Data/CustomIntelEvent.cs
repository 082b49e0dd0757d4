/*
 * Data record for an intel text event: delay, text, display duration and an AddInfoAndChecksum
 * flag.
 */
namespace Fendavex.CustomProgression.Data
{
    public class CustomIntelEvent
    {
        public float Delay { get; set; }

        public string Text { get; set; }

        public float TextVisibleDuration { get; set; }

        public bool AddInfoAndChecksum { get; set; }
    }
}
