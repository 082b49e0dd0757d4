// Stand-in for the Il2Cpp interop (UnhollowerBaseLib): a managed object with a unique native Pointer.
using System;
using System.Threading;

namespace UnhollowerBaseLib
{
    public class Il2CppObjectBase
    {
        private static long lastPointer;

        public IntPtr Pointer { get; }

        public Il2CppObjectBase() => Pointer = new IntPtr(Interlocked.Increment(ref lastPointer));

        public Il2CppObjectBase(IntPtr pointer) => Pointer = pointer == IntPtr.Zero ? new IntPtr(Interlocked.Increment(ref lastPointer)) : pointer;

        public T TryCast<T>() where T : Il2CppObjectBase => this as T;

        public T Cast<T>() where T : Il2CppObjectBase => (T)this;
    }
}

namespace Il2CppSystem
{
    // Stand-in for Il2CppSystem.Object, the root of every interop type.
    public class Object : UnhollowerBaseLib.Il2CppObjectBase
    {
        public Object() { }

        public Object(IntPtr pointer) : base(pointer) { }
    }
}
