using System;
using HarmonyLib;
using UnhollowerRuntimeLib;

namespace Fendavex.RundownExperiment.Patches
{
    /// <summary>
    /// A patch class in one of two forms. The (Harmony) form overrides Patch and installs its hooks with
    /// CreatePatch and TryRegisterType when its owner calls Patch. The (Harmony, PatchType, Type, string) form
    /// installs the subclass's static Invoke on the target method as the given patch type when PatchBase.PatchAll
    /// runs. A hook or type that fails is logged and recorded for the startup screen (failedToLoad, errorMessage).
    /// </summary>
    internal abstract class CustomPatch : PatchBase
    {
        private readonly PatchType patchType;
        private readonly Type targetType;
        private readonly string methodName;

        public CustomPatch(Harmony harmony) : base(harmony) { }

        public CustomPatch(Harmony harmony, PatchType patchType, Type targetType, string methodName) : base(harmony)
        {
            this.patchType = patchType;
            this.targetType = targetType;
            this.methodName = methodName;
            QueueForPatchAll();
        }

        public override void Patch()
        {
            switch (patchType)
            {
                case PatchType.Prefix:
                    CreatePatch(targetType, GetType(), methodName, prefix: "Invoke");
                    break;
                case PatchType.Postfix:
                    CreatePatch(targetType, GetType(), methodName, postfix: "Invoke");
                    break;
                case PatchType.Transpiler:
                    CreatePatch(targetType, GetType(), methodName, transpiler: "Invoke");
                    break;
                case PatchType.Finalizer:
                    CreatePatch(targetType, GetType(), methodName, finalizer: "Invoke");
                    break;
            }
        }

        /// <summary>
        /// Patches targetType's method (found by name, or by its argument types when given) with the named
        /// methods of hookType.
        /// </summary>
        protected void CreatePatch(Type targetType, Type hookType, string methodName, Type[] methodArgs = null, string prefix = null, Type[] prefixArgs = null, string postfix = null, Type[] postfixArgs = null, string transpiler = null, Type[] transpilerArgs = null, string finalizer = null, Type[] finalizerArgs = null)
        {
            try
            {
                var original = AccessTools.Method(targetType, methodName, methodArgs)
                    ?? throw new MissingMethodException(targetType.FullName, methodName);
                harmony.Patch(original, Hook(hookType, prefix, prefixArgs), Hook(hookType, postfix, postfixArgs), Hook(hookType, transpiler, transpilerArgs), Hook(hookType, finalizer, finalizerArgs));
            }
            catch (Exception e)
            {
                Fail($"Failed to patch {targetType.FullName}.{methodName} with {hookType.FullName}: {e.Message}");
            }
        }

        private static HarmonyMethod Hook(Type hookType, string name, Type[] args)
        {
            if (name == null)
                return null;

            return new HarmonyMethod(AccessTools.Method(hookType, name, args) ?? throw new MissingMethodException(hookType.FullName, name));
        }

        protected bool TryRegisterType<T>() where T : class
        {
            try
            {
                ClassInjector.RegisterTypeInIl2Cpp<T>();
                return true;
            }
            catch (Exception e)
            {
                Fail($"Failed to register {typeof(T).FullName} in IL2CPP: {e.Message}");
                return false;
            }
        }

        private static void Fail(string message)
        {
            RundownExperimentCoreMain.LogError(message);
            RundownExperimentCoreMain.failedToLoad = true;
            RundownExperimentCoreMain.errorMessage = message;
        }
    }
}
