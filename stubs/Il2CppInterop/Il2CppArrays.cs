// Stand-in for the Il2Cpp interop's arrays (UnhollowerBaseLib): a managed array behind the interop type, with
// the conversions from T[] that the plug-ins rely on.
using System.Collections;
using System.Collections.Generic;

namespace UnhollowerBaseLib
{
    public class Il2CppReferenceArray<T> : Il2CppObjectBase, IEnumerable<T>
    {
        private readonly T[] items;

        public Il2CppReferenceArray(T[] items) => this.items = items;

        public int Length => items.Length;

        public T this[int index]
        {
            get => items[index];
            set => items[index] = value;
        }

        public static implicit operator Il2CppReferenceArray<T>(T[] items) => items == null ? null : new Il2CppReferenceArray<T>(items);

        public static implicit operator T[](Il2CppReferenceArray<T> array) => array?.items;

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
