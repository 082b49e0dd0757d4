// Stand-in for the Il2Cpp interop's runtime (UnhollowerBaseLib, .Attributes, .Runtime): the native class pointer
// of each type, class structures (every vtable is ready in the stand-in), and the interop's log.
using System;
using System.Threading;

namespace UnhollowerBaseLib
{
    /// <summary>
    /// The native class of T: the types of the stand-in's own assemblies have one; injected types get one when
    /// registered.
    /// </summary>
    public static class Il2CppClassPointerStore<T>
    {
        public static IntPtr NativeClassPtr = Il2CppClassPointers.IsNative(typeof(T)) ? Il2CppClassPointers.Next() : IntPtr.Zero;
    }

    internal static class Il2CppClassPointers
    {
        private static long last;

        private static readonly string[] nativeAssemblies = { "Assembly-CSharp", "UnityEngine", "Il2CppInterop" };

        internal static bool IsNative(Type type) => type == typeof(void) || Array.IndexOf(nativeAssemblies, type.Assembly.GetName().Name) >= 0;

        internal static IntPtr Next() => new(Interlocked.Increment(ref last));
    }

    public static class IL2CPP
    {
        public static IntPtr il2cpp_object_new(IntPtr klass) => Il2CppClassPointers.Next();
    }

    public static class LogSupport
    {
        public static void Warning(string message) => Console.WriteLine($"[Warning: Il2CppInterop] {message}");
    }
}

namespace UnhollowerBaseLib.Attributes
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public class HideFromIl2CppAttribute : Attribute { }
}

namespace UnhollowerBaseLib.Runtime
{
    public struct Il2CppClass { }

    public interface INativeClassStruct
    {
        bool IsVtableInitialized { get; }
    }

    public interface INativeImageStruct { }

    public static class UnityVersionHandler
    {
        private sealed class ClassStruct : INativeClassStruct
        {
            public bool IsVtableInitialized => true;
        }

        public static unsafe INativeClassStruct Wrap(Il2CppClass* classPointer) => new ClassStruct();
    }
}

namespace Il2CppSystem
{
    public struct Void { }

    public struct Boolean { }

    public class ValueType : Object { }
}
