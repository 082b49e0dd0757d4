// Stand-in for the game's sound (global namespace, AK): a sound player that records the events posted to it.
using System.Collections.Generic;

public class CellSoundPlayer
{
    public readonly List<uint> m_postedEvents = new();

    public readonly Dictionary<uint, float> m_rtpcValues = new();

    public UnityEngine.Vector3 m_position;

    public CellSoundPlayer() { }

    public CellSoundPlayer(UnityEngine.Vector3 position) => m_position = position;

    /// <summary>
    /// This only records the event ID. Wwise would play the event.
    /// </summary>
    public void Post(uint eventID) => m_postedEvents.Add(eventID);

    public void SetRTPCValue(uint parameterID, float value) => m_rtpcValues[parameterID] = value;
}

public static class CellSound
{
    public static readonly Dictionary<uint, float> m_globalRTPCValues = new();

    public static void SetGlobalRTPCValue(uint parameterID, float value) => m_globalRTPCValues[parameterID] = value;
}

namespace AK
{
    /// <summary>
    /// These IDs are small sequential numbers here. Wwise generates its IDs by hashing the event
    /// names.
    /// </summary>
    public static class EVENTS
    {
        public const uint TERMINAL_EXECUTE_POSITIVE = 1;
        public const uint TERMINAL_EXECUTE_NEGATIVE = 2;
        public const uint STINGER_OBJECTIVE_COMPLETE = 3;
        public const uint STINGER_SUBOBJECTIVE_COMPLETE = 4;
        public const uint LIGHTS_OFF_GLOBAL = 5;
        public const uint R4_KNOCKING = 6;
        public const uint WELD_SPARK = 7;
        public const uint SCOUT_FEELERS_IN_DETECT = 8;
        public const uint REVIVELOOP = 9;
        public const uint REVIVECANCEL = 10;
        public const uint REVIVEEND = 11;
        public const uint REACTOR_ALARM_COUNTDOWN = 12;
        public const uint REACTOR_ALARM_WARNING_3 = 13;
        public const uint REACTOR_POWER_DOWN = 14;
        public const uint REACTOR_POWER_LEVEL_1_LOOP = 15;
        public const uint REACTOR_POWER_LEVEL_1_TO_3_TRANSITION = 16;
        public const uint REACTOR_POWER_LEVEL_3_TO_2_TRANSITION = 17;
        public const uint BULKHEAD_ENTRANCE_THREAT_OVERLOAD_LOOP = 18;
        public const uint STICKYMINEEXPLODE = 19;
    }

    public static class GAME_PARAMETERS
    {
        public const uint REACTOR_POWER = 1;
        public const uint SCOUT_SCREAM_DUCKING = 2;
    }
}
