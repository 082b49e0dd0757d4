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

        /// <summary>
        /// As in the interop, a cast to a type the object isn't (an Il2Cpp interface) wraps the same native object.
        /// </summary>
        public T Cast<T>() where T : Il2CppObjectBase
        {
            if (this is T t)
            {
                return t;
            }
            var ctor = typeof(T).GetConstructor(new[] { typeof(IntPtr) }) ?? throw new InvalidCastException($"{GetType()} is not {typeof(T)}");
            return (T)ctor.Invoke(new object[] { Pointer });
        }

        public T Unbox<T>() where T : unmanaged => throw new InvalidCastException($"{GetType()} is not a boxed value");

        public Il2CppSystem.Type GetIl2CppType() => new(GetType());

        // Wrappers of one native object are the same object to Il2Cpp (list searches, dictionary keys).
        public override bool Equals(object obj) => obj is Il2CppObjectBase other && other.Pointer == Pointer;

        public override int GetHashCode() => Pointer.GetHashCode();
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
