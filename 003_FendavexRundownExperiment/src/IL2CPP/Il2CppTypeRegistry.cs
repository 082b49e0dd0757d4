using System;
using System.Collections.Generic;
using UnhollowerRuntimeLib;

namespace Fendavex.RundownExperiment.IL2CPP
{
    /// <summary>
    /// The types the plug-in registers with Il2Cpp. Unload tells every live Il2CppBehaviour of those types that
    /// it left the registry.
    /// </summary>
    internal static class Il2CppTypeRegistry
    {
        private static List<Type> types;

        public static void Load()
        {
            types = new List<Type>();
        }

        public static void Register<T>() where T : class
        {
            ClassInjector.RegisterTypeInIl2Cpp<T>();
            types.Add(typeof(T));
        }

        public static void Unload()
        {
            foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<Il2CppBehaviour>())
            {
                if (types.Contains(behaviour.GetType()))
                {
                    behaviour.OnRemovedFromRegistry();
                }
            }
            types.Clear();
        }
    }
}
