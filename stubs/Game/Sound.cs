// Stand-in for the game's sound (global namespace, AK): a sound player that records the events posted to it.
using System.Collections.Generic;

public class CellSoundPlayer
{
    public readonly List<uint> m_postedEvents = new();

    public void Post(uint eventID) => m_postedEvents.Add(eventID);
}

namespace AK
{
    public static class EVENTS
    {
        public const uint TERMINAL_EXECUTE_POSITIVE = 1;
    }
}
