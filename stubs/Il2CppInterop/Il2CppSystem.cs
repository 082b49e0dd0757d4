// Stand-in for the Il2Cpp interop's copies of the .NET base types (Il2CppSystem): types and generic collections,
// which behave as the managed ones.
namespace Il2CppSystem
{
    public class Type : Object
    {
        public Type(System.Type type) => ManagedType = type;

        public System.Type ManagedType { get; }
    }
}

namespace Il2CppSystem.Collections.Generic
{
    public class List<T> : System.Collections.Generic.List<T> { }

    public class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue> { }
}
