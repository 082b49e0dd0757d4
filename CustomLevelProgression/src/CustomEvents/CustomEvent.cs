using System.Collections.Generic;
using CustomLevelProgression.DataBlocks;
using GameData;
using HarmonyLib;

namespace CustomLevelProgression.CustomEvents
{
    /// <summary>
    /// A warden event of the plug-ins' own: the level's events of this ID activate it.
    /// </summary>
    public abstract class CustomEvent
    {
        private static readonly Dictionary<uint, CustomEvent> registered = new();

        protected CustomEvent(uint id)
        {
            ID = id;
        }

        public uint ID { get; }

        public abstract void Activate(EventInfo info);

        /// <summary>
        /// From now on, a level event whose type is the event's ID activates it.
        /// </summary>
        public static void Register(CustomEvent customEvent) => registered[customEvent.ID] = customEvent;

        /// <summary>
        /// The game executes the events of a trigger; the custom ones among them are activated here.
        /// </summary>
        [HarmonyPatch(typeof(WardenObjectiveManager), nameof(WardenObjectiveManager.CheckAndExecuteEventsOnTrigger))]
        private static class ExecuteHook
        {
            public static void Postfix(List<WardenObjectiveEventData> events, eWardenObjectiveEventTrigger trigger, bool ignoreTrigger)
            {
                foreach (var data in events)
                {
                    if ((ignoreTrigger || data.Trigger == trigger) && registered.TryGetValue((uint)data.Type, out var customEvent))
                    {
                        customEvent.Activate(new EventInfo());
                    }
                }
            }
        }
    }
}
