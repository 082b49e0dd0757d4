// Stand-in for the Unity engine (UnityEngine): objects, game objects and their components.
using System;
using System.Collections.Generic;
using UnhollowerRuntimeLib;

namespace UnityEngine
{
    public class Object : Il2CppSystem.Object
    {
        public Object() { }

        public Object(IntPtr pointer) : base(pointer) { }

        public string name { get; set; } = string.Empty;

        // There are no scenes in the stand-in, so every object already outlives a scene load.
        public static void DontDestroyOnLoad(Object target) { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();

        public GameObject() { }

        public GameObject(string name) => this.name = name;

        public T AddComponent<T>() where T : Component
        {
            // Injected types only have the (IntPtr) constructor, as in the interop, and must be registered first.
            var ctor = typeof(T).GetConstructor(Type.EmptyTypes);
            if (ctor == null && !ClassInjector.IsRegistered(typeof(T)))
            {
                throw new InvalidOperationException($"{typeof(T).FullName} is not registered in Il2Cpp");
            }
            T component = ctor != null ? (T)ctor.Invoke(null) : (T)Activator.CreateInstance(typeof(T), IntPtr.Zero);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                EngineLoop.Register(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() where T : Component => components.Find(c => c is T) as T;

        // The stand-in's game objects have no children, so only the object's own components are searched.
        public T GetComponentInChildren<T>() where T : Component => GetComponent<T>();
    }

    public class Component : Object
    {
        public Component() { }

        public Component(IntPtr pointer) : base(pointer) { }

        public GameObject gameObject { get; internal set; }
    }

    public class Transform : Component { }

    public class Behaviour : Component
    {
        public Behaviour() { }

        public Behaviour(IntPtr pointer) : base(pointer) { }

        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public MonoBehaviour() { }

        public MonoBehaviour(IntPtr pointer) : base(pointer) { }
    }

    public class YieldInstruction : Il2CppSystem.Object { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        public float m_Seconds;

        public WaitForSeconds(float seconds) => m_Seconds = seconds;
    }
}
