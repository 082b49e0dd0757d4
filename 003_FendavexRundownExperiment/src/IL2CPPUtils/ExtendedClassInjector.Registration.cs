using UnhollowerRuntimeLib;

namespace Fendavex.RundownExperiment.IL2CPPUtils;

internal static partial class ExtendedClassInjector
{
    /// <summary>
    /// Registers T once the vtables of its ancestors are ready; the callers wait for that first.
    /// </summary>
    public static void RegisterTypeInIl2Cpp<T>() where T : class
    {
        ClassInjector.RegisterTypeInIl2Cpp<T>();
    }
}
