/*
 * Links a referenced level to a required state, an option that accepts higher states, and the
 * events in EventsOnMet.
 */
namespace Fendavex.CustomProgression.Data
{
    public class ProgressionInfoData
    {
        public LevelInfoData ReferencedLevel { get; set; }

        public uint RequiredState { get; set; }

        public bool CanStateBeGreaterThanRequiredState { get; set; }

        public CustomLevelEvents EventsOnMet { get; set; }
    }
}
