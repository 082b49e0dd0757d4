/*
 * Base MonoBehaviour that wraps a native IL2CPP object pointer and offers an empty, overridable
 * hook for removal from the registry.
 */
using System;
using UnityEngine;

namespace Fendavex.RundownExperiment.IL2CPP
{
    public class Il2CppBehaviour : MonoBehaviour
    {
        public Il2CppBehaviour(IntPtr value) : base(value) { }
        public virtual void OnRemovedFromRegistry() { }
    }
}
