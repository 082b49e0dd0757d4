// Stand-in for the Unity engine's player loop: each Tick is one frame that calls Awake (on AddComponent, and
// OnDestroy on Object.Destroy), Start, Update and FixedUpdate of the live MonoBehaviours, as Unity finds them
// by name, then steps the running coroutines (a WaitForSeconds waits that long in game time; a yielded enumerator
// runs to its end first).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly List<MonoBehaviour> behaviours = new();
        private static readonly HashSet<MonoBehaviour> started = new();
        private static readonly List<Stack<IEnumerator>> coroutines = new();

        private static readonly List<Component> components = new();

        internal static IEnumerable<Component> Objects => components;

        internal static void StartCoroutine(IEnumerator routine) => coroutines.Add(new Stack<IEnumerator>(new[] { routine }));

        internal static void Register(Component component)
        {
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                behaviours.Add(behaviour);
                // Awake runs at once, even when the game object is inactive; Unity waits until the
                // object is first active.
                Call(behaviour, "Awake");
            }
        }

        /// <summary>
        /// A destroyed behaviour gets its OnDestroy message once.
        /// </summary>
        internal static void Unregister(Component component)
        {
            if (components.Remove(component) && behaviours.Remove(component as MonoBehaviour))
            {
                Call((MonoBehaviour)component, "OnDestroy");
            }
        }

        public static void Tick(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            foreach (var behaviour in behaviours.ToArray())
            {
                if (!behaviour.enabled || !behaviour.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (started.Add(behaviour))
                {
                    Call(behaviour, "Start");
                }
                // FixedUpdate runs once per Tick with the frame's own delta, just before Update;
                // Unity runs it on a fixed timestep, zero or more times a frame.
                Call(behaviour, "FixedUpdate");
                Call(behaviour, "Update");
            }
            foreach (var stack in coroutines.ToArray())
            {
                var routine = stack.Peek();
                bool running;
                try
                {
                    running = routine.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                    coroutines.Remove(stack);
                    continue;
                }
                if (!running)
                {
                    stack.Pop();
                }
                else if (routine.Current is WaitForSeconds wait)
                {
                    stack.Push(Wait(wait.m_Seconds));
                }
                else if (routine.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                }
                if (stack.Count == 0)
                {
                    coroutines.Remove(stack);
                }
            }
        }

        private static IEnumerator Wait(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end)
            {
                yield return null;
            }
        }

        private static void Call(MonoBehaviour behaviour, string message)
        {
            for (var type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, Flags | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                if (method != null)
                {
                    // As in Unity, an exception in a message is logged and the frame goes on.
                    try
                    {
                        method.Invoke(behaviour, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogError(e.InnerException);
                    }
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

        public static float timeScale { get; set; } = 1f;
    }
}
