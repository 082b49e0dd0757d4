/*
 * Il2CppBehaviour subclass that adds nothing except passing the native pointer on to its base.
 */
using System;

namespace Fendavex.RundownExperiment.IL2CPP
{
    internal class Il2CppSingleton : Il2CppBehaviour
    {
        public Il2CppSingleton(IntPtr value) : base(value) { }
    }
}
