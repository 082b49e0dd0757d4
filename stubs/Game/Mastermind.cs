// Stand-in for the game's event master (Mastermind): the survival waves it runs, each an event with an ID until
// stopped.
using System.Collections.Generic;
using AIGraph;
using UnityEngine;

public enum SurvivalWaveSpawnType
{
    InRelationToClosestAlivePlayer,
    InWave
}

namespace Mastermind
{
    public class MastermindEvent
    {
        public ushort m_eventID;

        public AIG_CourseNode m_node;

        public uint m_settingsID;

        public uint m_populationID;

        public void StopEvent() => Mastermind.Current.m_events.Remove(m_eventID);
    }

    public class Mastermind
    {
        public static Mastermind Current = new();

        private ushort lastEventID;

        public readonly Dictionary<ushort, MastermindEvent> m_events = new();

        public bool TryGetEvent(ushort eventID, out MastermindEvent mastermindEvent) => m_events.TryGetValue(eventID, out mastermindEvent);

        /// <summary>
        /// Starts a survival wave of these settings and population; the enemies themselves are not in the
        /// stand-in.
        /// </summary>
        public bool TriggerSurvivalWave(AIG_CourseNode refNode, uint settingsID, uint populationDataID, ref ushort eventID, SurvivalWaveSpawnType spawnType = SurvivalWaveSpawnType.InRelationToClosestAlivePlayer, float spawnDelay = 0f, bool playScreamOnSpawn = false, bool disableBlockingEnemies = false, Vector3 position = default)
        {
            eventID = ++lastEventID;
            m_events[eventID] = new MastermindEvent { m_eventID = eventID, m_node = refNode, m_settingsID = settingsID, m_populationID = populationDataID };
            return true;
        }
    }
}
