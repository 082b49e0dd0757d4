// Stand-in for the Il2Cpp interop's copies of the .NET base types (Il2CppSystem): types and generic collections,
// which behave as the managed ones.
namespace Il2CppSystem
{
    public class Type : Object
    {
        public Type(System.Type type) => ManagedType = type;

        public System.Type ManagedType { get; }
    }

    // The interop's delegate, made from a managed one.
    public class Action : Object
    {
        private readonly System.Action action;

        public Action(System.Action action) => this.action = action;

        public static implicit operator Action(System.Action action) => new(action);

        public void Invoke() => action();
    }
}

namespace Il2CppSystem.Collections.Generic
{
    public class List<T> : System.Collections.Generic.List<T> { }

    public class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue> { }
}
