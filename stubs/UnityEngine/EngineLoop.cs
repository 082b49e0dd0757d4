// Stand-in for the Unity engine's player loop: each Tick is one frame that calls Awake (on AddComponent),
// Start, Update and FixedUpdate of the live MonoBehaviours, as Unity finds them by name.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly List<MonoBehaviour> behaviours = new();
        private static readonly HashSet<MonoBehaviour> started = new();

        internal static void Register(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            Call(behaviour, "Awake");
        }

        public static void Tick(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            foreach (var behaviour in behaviours.ToArray())
            {
                if (!behaviour.enabled)
                {
                    continue;
                }
                if (started.Add(behaviour))
                {
                    Call(behaviour, "Start");
                }
                Call(behaviour, "FixedUpdate");
                Call(behaviour, "Update");
            }
        }

        private static void Call(MonoBehaviour behaviour, string message)
        {
            for (var type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, Flags | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(behaviour, null);
                    return;
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static int frameCount { get; internal set; }
    }
}
