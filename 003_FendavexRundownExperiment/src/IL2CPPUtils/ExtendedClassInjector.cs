/*
 * Extends the IL2CPP class injector. Reflection helpers reach non-public members of ClassInjector,
 * IsMethodEligible decides which managed methods may be exposed, and several paths delay
 * registering a type T until the vtable of its base class is initialized.
 * AttemptRegisterTypeInIl2Cpp registers at once or polls from a coroutine.
 * RegisterTypeInIl2CppAsync returns an awaitable whose awaiter records the uninitialized ancestors
 * and spins until they are ready or ten seconds pass. Each awaiter keeps its own stack of pending
 * types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Fendavex.RundownExperiment.Utilities;
using Fendavex.RundownExperiment.Utils;
using UnhollowerBaseLib;
using UnhollowerBaseLib.Attributes;
using UnhollowerBaseLib.Runtime;
using UnhollowerRuntimeLib;
using UnityEngine;

namespace Fendavex.RundownExperiment.IL2CPPUtils;

internal static partial class ExtendedClassInjector
{
    /// <summary>
    /// Method lookups default to including inherited members, while the field and property helpers
    /// below default to declared-only; each returns null when nothing matches, and Type.GetMethod
    /// throws AmbiguousMatchException on overloads.
    /// </summary>
    private static MethodInfo GetInstanceMethod<T>(string name, bool declaredOnly = false)
    {
        return GetInstanceMethod(typeof(T), name, declaredOnly);
    }

    private static MethodInfo GetInstanceMethod(Type type, string name, bool declaredOnly = false)
    {
        var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        if (declaredOnly) flags |= BindingFlags.DeclaredOnly;

        return type.GetMethod(name, flags);
    }

    private static MethodInfo GetStaticMethod<T>(string name, bool declaredOnly = false)
    {
        return GetStaticMethod(typeof(T), name, declaredOnly);
    }

    private static MethodInfo GetStaticMethod(Type type, string name, bool declaredOnly = false)
    {
        var flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        if (declaredOnly) flags |= BindingFlags.DeclaredOnly;

        return type.GetMethod(name, flags);
    }

    private static MethodInfo GetMethod<T>(string name, bool declaredOnly = false)
    {
        return GetMethod(typeof(T), name, declaredOnly);
    }

    private static MethodInfo GetMethod(Type type, string name, bool declaredOnly = false)
    {
        var flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        if (declaredOnly) flags |= BindingFlags.DeclaredOnly;

        return type.GetMethod(name, flags);
    }

    private static FieldInfo GetInstanceField<T>(string name, bool declaredOnly = true)
    {
        return GetInstanceField(typeof(T), name, declaredOnly);
    }

    private static FieldInfo GetInstanceField(Type type, string name, bool declaredOnly = true)
    {
        var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        if (declaredOnly) flags |= BindingFlags.DeclaredOnly;

        return type.GetField(name, flags);
    }

    private static FieldInfo GetStaticField<T>(string name, bool declaredOnly = true)
    {
        return GetStaticField(typeof(T), name, declaredOnly);
    }

    private static FieldInfo GetStaticField(Type type, string name, bool declaredOnly = true)
    {
        var flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        if (declaredOnly) flags |= BindingFlags.DeclaredOnly;

        return type.GetField(name, flags);
    }

    private static FieldInfo GetField<T>(string name, bool declaredOnly = true)
    {
        return GetField(typeof(T), name, declaredOnly);
    }

    private static FieldInfo GetField(Type type, string name, bool declaredOnly = true)
    {
        var flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        if (declaredOnly) flags |= BindingFlags.DeclaredOnly;

        return type.GetField(name, flags);
    }

    private static PropertyInfo GetInstanceProperty<T>(string name, bool declaredOnly = true)
    {
        return GetInstanceProperty(typeof(T), name, declaredOnly);
    }

    private static PropertyInfo GetInstanceProperty(Type type, string name, bool declaredOnly = true)
    {
        var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        if (declaredOnly) flags |= BindingFlags.DeclaredOnly;

        return type.GetProperty(name, flags);
    }

    private static PropertyInfo GetStaticProperty<T>(string name, bool declaredOnly = true)
    {
        return GetStaticProperty(typeof(T), name, declaredOnly);
    }

    private static PropertyInfo GetStaticProperty(Type type, string name, bool declaredOnly = true)
    {
        var flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        if (declaredOnly) flags |= BindingFlags.DeclaredOnly;

        return type.GetProperty(name, flags);
    }

    private static PropertyInfo GetProperty<T>(string name, bool declaredOnly = true)
    {
        return GetProperty(typeof(T), name, declaredOnly);
    }

    private static PropertyInfo GetProperty(Type type, string name, bool declaredOnly = true)
    {
        var flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        if (declaredOnly) flags |= BindingFlags.DeclaredOnly;

        return type.GetProperty(name, flags);
    }

    /// <summary>
    /// Calls ClassInjector's static method of the same name through reflection, so the MethodInfo
    /// is looked up again on every call.
    /// </summary>
    public static Delegate GetOrCreateTrampoline(MethodInfo monoMethod)
    {
        return (Delegate)GetStaticMethod(typeof(ClassInjector), nameof(GetOrCreateTrampoline))
            .Invoke(null, new object[] { monoMethod });
    }

    public static Delegate GetOrCreateInvoker(MethodInfo monoMethod)
    {
        return (Delegate)GetStaticMethod(typeof(ClassInjector), nameof(GetOrCreateInvoker))
            .Invoke(null, new object[] { monoMethod });
    }

    public static IntPtr ReadClassPointerForType(Type type)
    {
        // void is mapped to the class pointer of Il2CppSystem.Void.
        if (type == typeof(void))
            return Il2CppClassPointerStore<Il2CppSystem.Void>.NativeClassPtr;

        // Closes Il2CppClassPointerStore over the type and reads its static NativeClassPtr field,
        // for types known only at runtime.
        return (IntPtr)typeof(Il2CppClassPointerStore<>).MakeGenericType(type)
            .GetField(nameof(Il2CppClassPointerStore<Il2CppSystem.Object>.NativeClassPtr)).GetValue(null);
    }

    private static bool IsTypeSupported(Type type)
    {
        // Value types pass only if they are void or Il2CppSystem.Boolean, so int is rejected.
        // Reference types must derive from Il2CppObjectBase and not from Il2CppSystem.ValueType,
        // so a plain string is rejected too.
        if (type.IsValueType) return type == typeof(void) || type == typeof(Il2CppSystem.Boolean);

        return !typeof(Il2CppSystem.ValueType).IsAssignableFrom(type)
               && typeof(Il2CppObjectBase).IsAssignableFrom(type);
    }

    public static bool IsMethodEligible(MethodInfo method)
    {
        // A method is dropped if it is generic, named Finalize, static or abstract, or if it
        // carries HideFromIl2Cpp either itself or through a property whose accessor it is.
        // IL2CPPOverride on the method cancels these exclusions but not the type checks below.
        if ((method.IsGenericMethod || method.IsGenericMethodDefinition
                                    || method.Name == "Finalize" // Don't override object.Finalize
                                    || method.IsStatic
                                    || method.IsAbstract
                                    || method.CustomAttributes.Any(it =>
                                        it.AttributeType == typeof(HideFromIl2CppAttribute))
                                    || (method.DeclaringType is not null
                                        && method.DeclaringType.GetProperties().Where(property =>
                                                property.GetAccessors(true).Contains(method))
                                            .Any(property =>
                                                property.CustomAttributes.Any(it =>
                                                    it.AttributeType == typeof(HideFromIl2CppAttribute)))))
            && !Attribute.IsDefined(method, typeof(IL2CPPOverrideAttribute)))
            return false;

        if (!IsTypeSupported(method.ReturnType))
        {
            // Unsupported return and parameter types are logged and reject the method; the first
            // bad parameter ends the check.
            LogSupport.Warning(
                $"Method {method} on type {method.DeclaringType} has unsupported return type {method.ReturnType}");
            return false;
        }

        foreach (var param in method.GetParameters())
        {
            var paramType = param.ParameterType;
            if (!IsTypeSupported(paramType))
            {
                LogSupport.Warning(
                    $"Method {method} on type {method.DeclaringType} has unsupported parameter {param} of type {paramType}");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Reads ClassInjector's static FakeImage field by reflection on every access.
    /// </summary>
    public static INativeImageStruct FakeImage =>
        (INativeImageStruct)GetStaticField(typeof(ClassInjector), nameof(FakeImage))
            .GetValue(null);

    private static INativeClassStruct GetNativeClassStruct<T>() where T : class
    {
        return GetNativeClassStruct(typeof(T));
    }

    /// <summary>
    /// Reads the class pointer of the base type, not of the type itself, so the vtable checks in
    /// the callers concern T's parent class.
    /// </summary>
    private static unsafe INativeClassStruct GetNativeClassStruct(Type type)
    {
        var ptr = ReadClassPointerForType(type.BaseType);
        
        var classPtr = (Il2CppClass*)ptr;
        return UnityVersionHandler.Wrap(classPtr);
    }
    
    /// <summary>
    /// Retries without limit, waiting timeUntilRetry seconds between checks, and registers T once
    /// the base class vtable is ready.
    /// </summary>
    private static IEnumerator RegisterTypeQueue<T>(float timeUntilRetry) where T : class
    {
        while (true)
        {
            var type = GetNativeClassStruct<T>();
            if (!type.IsVtableInitialized)
            {
                Log.Message($"Vtable for base type of {typeof(T).BaseType} has not been initialized. waiting {timeUntilRetry} seconds until retry...");
                yield return new WaitForSeconds(timeUntilRetry);
            }
            else
            {
                RegisterTypeInIl2Cpp<T>();
                break;
            }
        }
    }

    public static Il2CppTypeRegInfo<T> RegisterTypeInIl2CppAsync<T>() where T : class
    {
        return new Il2CppTypeRegInfo<T>();
    }
    
    /// <summary>
    /// Registers immediately when the base class is ready; otherwise hands the retry loop to
    /// CoroutineHandler and returns before T is registered.
    /// </summary>
    public static void AttemptRegisterTypeInIl2Cpp<T>(float timeUntilRetry = 10f) where T : class
    {
        var type = GetNativeClassStruct<T>();
        if (!type.IsVtableInitialized)
        {
            CoroutineHandler.Add(RegisterTypeQueue<T>(timeUntilRetry));
        }
        else
        {
            RegisterTypeInIl2Cpp<T>();
        }
    }

    /// <summary>
    /// Awaitable handle; each GetAwaiter call builds a fresh awaiter, which starts its own
    /// ten-second timeout.
    /// </summary>
    public class Il2CppTypeRegInfo<T> where T : class
    {
        internal Il2CppTypeRegInfo()
        {
        }
        
        public Il2CppTypeRegInfoAwaiter<T> GetAwaiter()
        {
            return new Il2CppTypeRegInfoAwaiter<T>();
        }
    }

    public class Il2CppTypeRegInfoAwaiter<T> : INotifyCompletion where T : class
    {
        internal Il2CppTypeRegInfoAwaiter()
        {
            registerStack = new Stack<Type>();
            var type = typeof(T);
            type = type.BaseType;

            timedOut = false;

            // Walks up from T's base class, pushing each ancestor whose vtable reads false until
            // reaching object, Il2CppSystem.Object or one that is not false. A null result
            // compares unequal to false, so an ancestor without a class pointer also stops the
            // walk.
            while (IsVTableInitialized(type) == false)
            {
                if(type == typeof(object)) break;
                if(type == typeof(Il2CppSystem.Object)) break;
                Log.Message($"Queueing {type.Name}");
                // Ancestors closer to the root end up on top, so for T : B : A with both pending
                // the stack holds B then A, and A is checked first.
                registerStack.Push(type);
                type = type.BaseType;
            }

            startTime = DateTime.Now;
        }

        public bool IsCompleted
        {
            get
            {
                // Pops ready ancestors from the top, stopping at the first that is still false.
                // Null counts as ready here because null != false is true, so reading this
                // property changes the stack.
                while (registerStack.Count > 0 && IsVTableInitialized(registerStack.Peek()) != false)
                {
                    registerStack.Pop();
                }

                return registerStack.Count == 0 || timedOut;
            }
        }

        private Stack<Type> registerStack;
        private DateTime startTime;
        private bool timedOut;

        public object GetResult()
        {
            var spinner = new SpinWait();

            // Spins on the calling thread, rechecking IsCompleted, until every ancestor is ready
            // or more than 10 seconds have passed since the awaiter was built.
            while (!IsCompleted)
            {
                if ((DateTime.Now - startTime).TotalSeconds > 10)
                {
                    // On timeout the remaining ancestors are logged and removed, timedOut makes
                    // IsCompleted true, and T is not registered.
                    while (registerStack.Count > 0)
                    {
                        Log.Warn($"{registerStack.Pop().Name}'s VTable failed to initialize after 10 seconds");
                    }
                    
                    Log.Error($"Failed to register type {typeof(T).Name} in IL2CPP!");
                    timedOut = true;
                    
                    return null;
                }
                
                spinner.SpinOnce();
            }

            // Reached without a timeout only after the stack has emptied; the result value is
            // always null.
            if (!timedOut) RegisterTypeInIl2Cpp<T>();
            
            return null;
        }

        public void OnCompleted(Action continuation)
        {
            // Runs the continuation inline when already complete; otherwise starts it as a new
            // Task, where the awaiting code's call to GetResult does the waiting.
            if (IsCompleted)
            {
                continuation();
                return;
            }
            
            new Task(continuation).Start();
        }

        /// <summary>
        /// Lets the awaiter itself be awaited directly.
        /// </summary>
        public Il2CppTypeRegInfoAwaiter<T> GetAwaiter() => this;
        
        /// <summary>
        /// Returns null when the type has no class pointer or Wrap yields null; otherwise returns
        /// the vtable flag of the wrapped class struct.
        /// </summary>
        private static unsafe bool? IsVTableInitialized(Type type)
        {
            var ptr = ReadClassPointerForType(type);
            if (ptr == IntPtr.Zero) return null;
            
            var classPtr = (Il2CppClass*)ptr;
            var structure = UnityVersionHandler.Wrap(classPtr);
            return structure?.IsVtableInitialized;
        }
    }
}
