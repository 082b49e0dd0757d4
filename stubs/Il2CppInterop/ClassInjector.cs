// Stand-in for the Il2Cpp interop's class injector (UnhollowerRuntimeLib): records the managed types registered
// with Il2Cpp, so that only those can be added as components.
using System;
using System.Collections.Generic;

namespace UnhollowerRuntimeLib
{
    public static class ClassInjector
    {
        private static readonly HashSet<Type> registered = new();

        public static void RegisterTypeInIl2Cpp<T>() where T : class => registered.Add(typeof(T));

        public static bool IsRegistered(Type type) => registered.Contains(type);
    }
}
