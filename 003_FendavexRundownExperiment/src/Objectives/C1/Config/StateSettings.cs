/*
 * Holds per-phase configuration for the reactor puzzle and applies it. Activate starts a lighting
 * sequence, then starts a coroutine that fires each configured event once, when its time since
 * activation is reached. Event types other than the two temperature names are ignored.
 */
using CustomLevelProgression;
using Fendavex.RundownExperiment.Utilities;
using Fendavex.RundownExperiment.Utils;
using LevelGeneration;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fendavex.RundownExperiment.Objectives.C1.Config
{
    public class C1ReactorPuzzleBaseStateSettings
    {
        public uint LightSequence { get; set; }
        public float Time { get; set; }
        public List<C1ReactorPuzzleEvent> Events { get; set; }

        public void Activate(C1ReactorPuzzle reactor)
        {
            LightSequenceManager.ActivateSequence(LightSequence);
            CoroutineHandler.Add(ActivateSequence(reactor), true);
        }

        /// <summary>
        /// Each pass fires every pending event whose Time has passed and drops it; i advances only
        /// when nothing is removed, because RemoveAt shifts the next entry into place. With events
        /// at 0 s and 5 s, the first fires on the first pass, the second on the first frame at or
        /// after 5 s, and then the coroutine ends. With no events it ends at once.
        /// </summary>
        private IEnumerator ActivateSequence(C1ReactorPuzzle reactor)
        {
            var eventIndexes = new List<int>();
            for (int index = 0; index < Events.Count; index++)
            {
                eventIndexes.Add(index);
            }
            float startTime = UnityEngine.Time.time;
            while (eventIndexes.Count > 0)
            {
                float time = UnityEngine.Time.time - startTime;
                for (int i = 0; i < eventIndexes.Count;)
                {
                    var ev = Events[eventIndexes[i]];
                    if (time >= ev.Time)
                    {
                        ActivateEvent(reactor, ev.Type, ev.Value);
                        eventIndexes.RemoveAt(i);
                    }
                    else i++;
                }
                yield return null;
            }
        }

        void ActivateEvent(C1ReactorPuzzle reactor, string eventName, string value)
        {
            // Names match case-insensitively; overridetemperature requests the given value, while
            // changetemperature adds it to the current Temperature (for example, 40 plus "-5"
            // requests 35). Unparsable values do nothing.
            eventName = (eventName ?? "").ToLower();
            if (eventName == "overridetemperature")
            {
                if (float.TryParse(value, out float temperature))
                {
                    reactor.AttemptInteract(eC1ReactorInteractionType.AdjustTemperature, null, null, temperature);
                }
            }
            else if (eventName == "changetemperature")
            {
                if (float.TryParse(value, out float temperature))
                {
                    reactor.AttemptInteract(eC1ReactorInteractionType.AdjustTemperature, null, null, reactor.Temperature + temperature);
                }
            }
        }
    }

    public class C1ReactorPuzzleDoorSettings
    {
        public eC1ReactorPuzzleDoorState OnTerminalSetup { get; set; }
        public eC1ReactorPuzzleDoorState OnRoundStart { get; set; }
        public eC1ReactorPuzzleDoorState OnVerificationStart { get; set; }
    }

    /// <summary>
    /// Time is seconds after Activate; Value is parsed as a float by the temperature events.
    /// </summary>
    public class C1ReactorPuzzleEvent
    {
        public string Type { get; set; }
        public float Time { get; set; }
        public string Value { get; set; }
    }

    public class C1ReactorPuzzlePrepStateSettings : C1ReactorPuzzleBaseStateSettings
    {
    }

    public class C1ReactorPuzzleReactorSettings
    {
        public List<C1ReactorPuzzleValidZone> ValidZones { get; set; }
        public List<C1ReactorPuzzleRoundSettings> Rounds { get; set; }
    }
}
