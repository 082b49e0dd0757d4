// Stand-in for the Il2Cpp interop's arrays (UnhollowerBaseLib): a managed array behind the interop type, with
// the conversions from and to T[] that the plug-ins rely on.
using System.Collections;
using System.Collections.Generic;

namespace UnhollowerBaseLib
{
    public abstract class Il2CppArrayBase<T> : Il2CppObjectBase, IEnumerable<T>
    {
        protected readonly T[] items;

        protected Il2CppArrayBase(T[] items) => this.items = items;

        public int Length => items.Length;

        public int Count => items.Length;

        public T this[int index]
        {
            get => items[index];
            set => items[index] = value;
        }

        /// <summary>
        /// Returns the backing array itself, so writes to the result also change this wrapper; the
        /// interop copies the elements into a new array instead.
        /// </summary>
        public static implicit operator T[](Il2CppArrayBase<T> array) => array?.items;

        public static implicit operator Il2CppArrayBase<T>(T[] items) => items == null ? null : new Il2CppReferenceArray<T>(items);

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class Il2CppReferenceArray<T> : Il2CppArrayBase<T>
    {
        public Il2CppReferenceArray(T[] items) : base(items) { }

        public static implicit operator Il2CppReferenceArray<T>(T[] items) => items == null ? null : new Il2CppReferenceArray<T>(items);
    }

    public class Il2CppStructArray<T> : Il2CppArrayBase<T> where T : unmanaged
    {
        public Il2CppStructArray(T[] items) : base(items) { }

        public static implicit operator Il2CppStructArray<T>(T[] items) => items == null ? null : new Il2CppStructArray<T>(items);
    }
}
