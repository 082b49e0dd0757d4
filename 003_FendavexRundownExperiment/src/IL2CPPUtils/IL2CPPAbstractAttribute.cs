using System;

namespace Fendavex.RundownExperiment.IL2CPPUtils;

/// <summary>
/// Marker attribute for methods; nothing in the plug-in reads it.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public class IL2CPPAbstractAttribute : Attribute
{
    public IL2CPPAbstractAttribute()
    {
    }
}
