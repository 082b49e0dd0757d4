// Stand-in for the Il2Cpp interop's copies of the .NET base types (Il2CppSystem): types and generic collections,
// which behave as the managed ones.
namespace Il2CppSystem
{
    public class Type : Object
    {
        public Type(System.Type type) => ManagedType = type;

        public System.Type ManagedType { get; }

        public string Name => ManagedType.Name;

        public string FullName => ManagedType.FullName;

        public Type[] GetGenericArguments() => System.Array.ConvertAll(ManagedType.GetGenericArguments(), t => new Type(t));
    }

    // The interop's delegates, made from managed ones.
    public class Delegate : Object
    {
        internal System.Delegate managed;
    }

    public class MulticastDelegate : Delegate
    {
        public Delegate CombineImpl(Delegate follow)
        {
            var combined = (Delegate)MemberwiseClone();
            combined.managed = System.Delegate.Combine(managed, follow?.managed);
            return combined;
        }

        public Delegate RemoveImpl(Delegate value)
        {
            var rest = (Delegate)MemberwiseClone();
            rest.managed = System.Delegate.Remove(managed, value?.managed);
            return rest;
        }
    }

    public class Action : MulticastDelegate
    {
        public Action(System.Action action) => managed = action;

        public static implicit operator Action(System.Action action) => new(action);

        public static Action operator +(Action a, Action b) => a == null ? b : (Action)a.CombineImpl(b);

        public static Action operator -(Action a, Action b) => (Action)a?.RemoveImpl(b);

        public void Invoke() => ((System.Action)managed)?.Invoke();
    }

    public class Func<T, TResult> : MulticastDelegate
    {
        public Func(System.Func<T, TResult> func) => managed = func;

        public static implicit operator Func<T, TResult>(System.Func<T, TResult> func) => new(func);
    }
}

namespace Il2CppSystem.Collections.Generic
{
    /// <summary>
    /// Derives from the managed List, so it has no Pointer and fits any code that takes a System
    /// list; the interop's list is instead an Il2CppSystem.Object over a native list.
    /// </summary>
    public class List<T> : System.Collections.Generic.List<T> { }

    public class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue> { }
}
