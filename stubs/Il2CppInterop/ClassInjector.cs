// Stand-in for the Il2Cpp interop's class injector (UnhollowerRuntimeLib): records the managed types registered
// with Il2Cpp, so that only those can be added as components.
using System;
using System.Collections.Generic;
using UnhollowerBaseLib;

namespace UnhollowerRuntimeLib
{
    public static class ClassInjector
    {
        private static readonly HashSet<Type> registered = new();

        public static void RegisterTypeInIl2Cpp<T>() where T : class
        {
            if (registered.Add(typeof(T)) && Il2CppClassPointerStore<T>.NativeClassPtr == IntPtr.Zero)
            {
                Il2CppClassPointerStore<T>.NativeClassPtr = Il2CppClassPointers.Next();
            }
        }

        public static bool IsRegistered(Type type) => registered.Contains(type);
    }
}

namespace UnhollowerRuntimeLib
{
    public static class Il2CppType
    {
        public static Il2CppSystem.Type Of<T>() => new(typeof(T));
    }
}
