// Stand-in for the Unity engine (UnityEngine): objects, game objects with their transform hierarchy and
// components, and Instantiate, which clones a game object and its components' fields.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnhollowerRuntimeLib;

namespace UnityEngine
{
    public class Object : Il2CppSystem.Object
    {
        public Object() { }

        public Object(IntPtr pointer) : base(pointer) { }

        public string name { get; set; } = string.Empty;

        /// <summary>
        /// Only a null check: a destroyed object still tests true, whereas Unity's bool operator
        /// turns false once the object is destroyed.
        /// </summary>
        public static implicit operator bool(Object exists) => exists is not null;

        // There are no scenes in the stand-in, so every object already outlives a scene load.
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>
        /// The object (a game object with its children, or a component) leaves the frame loop and the finds, and its
        /// behaviours get OnDestroy.
        /// </summary>
        public static void Destroy(Object target)
        {
            // Removal happens at once; Unity defers Destroy to the end of the current frame.
            foreach (var component in target is GameObject go ? go.GetComponentsInChildren<Component>() : new[] { (Component)target })
            {
                EngineLoop.Unregister(component);
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object => EngineLoop.Objects.OfType<T>().ToArray();

        public static T FindObjectOfType<T>() where T : Object => EngineLoop.Objects.OfType<T>().FirstOrDefault();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            var clone = new GameObject(original.name + "(Clone)");
            // Unlike Unity, child game objects are not cloned, every field is copied including
            // unserialized private ones, and references to the original's own objects are not
            // remapped to the clone.
            foreach (var component in original.components.Where(c => c is not Transform))
            {
                var copy = clone.AddComponent(component.GetType());
                for (var type = component.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        field.SetValue(copy, field.GetValue(component));
                    }
                }
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.transform.SetParent(parent, true);
            return clone;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();

        public GameObject()
        {
            transform = new Transform { gameObject = this };
            components.Add(transform);
        }

        public GameObject(string name) : this() => this.name = name;

        public Transform transform { get; }

        public GameObject gameObject => this;

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public int layer;

        /// <summary>
        /// Only sets the flag: no OnEnable or OnDisable is sent, as Unity would.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponentInParent<T>() where T : Component => GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            // Injected types only have the (IntPtr) constructor, as in the interop, and must be registered first.
            var ctor = type.GetConstructor(Type.EmptyTypes);
            if (ctor == null && !ClassInjector.IsRegistered(type))
            {
                throw new InvalidOperationException($"{type.FullName} is not registered in Il2Cpp");
            }
            var component = ctor != null ? (Component)ctor.Invoke(null) : (Component)Activator.CreateInstance(type, IntPtr.Zero);
            component.gameObject = this;
            components.Add(component);
            EngineLoop.Register(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.Find(c => c is T) as T;

        public T GetComponentInChildren<T>() where T : Component => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() where T : Component => components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
    }

    public class Component : Object
    {
        public Component() { }

        public Component(IntPtr pointer) : base(pointer) { }

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();

        public T GetComponentInParent<T>() where T : Component => gameObject.GetComponentInParent<T>();

        public T[] GetComponentsInChildren<T>() where T : Component => gameObject.GetComponentsInChildren<T>();
    }

    /// <summary>
    /// Keeps world and local values side by side; the stand-in does no hierarchy maths.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new();

        public Vector3 position { get; set; }

        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localEulerAngles { get; set; }

        public Vector3 forward => rotation * Vector3.forward;

        public Transform parent
        {
            get => m_parent;
            set => SetParent(value, true);
        }

        private Transform m_parent;

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // worldPositionStays is ignored, and position and localPosition keep their values.
            m_parent?.children.Remove(this);
            m_parent = parent;
            parent?.children.Add(this);
        }
    }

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

        /// <summary>
        /// Returns nothing, and the coroutine keeps running after its game object is deactivated or
        /// the behaviour destroyed, whereas Unity stops it then.
        /// </summary>
        public void StartCoroutine(System.Collections.IEnumerator routine) => EngineLoop.StartCoroutine(routine);
    }

    public class YieldInstruction : Il2CppSystem.Object { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        public float m_Seconds;

        public WaitForSeconds(float seconds) => m_Seconds = seconds;
    }
}
