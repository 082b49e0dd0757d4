/*
 * IsMethodEligible keeps methods with this marker despite its exclusion rules.
 */
using System;

namespace Fendavex.RundownExperiment.IL2CPPUtils;

[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public class IL2CPPOverrideAttribute : Attribute
{
    public IL2CPPOverrideAttribute()
    {
    }
}
