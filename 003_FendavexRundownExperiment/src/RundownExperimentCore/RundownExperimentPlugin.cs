/*
 * Plugin entry point that sets up the mod once its base class has loaded. Load registers IL2CPP
 * component types and creates a persistent object that carries CoroutineHandler. It then builds
 * one Harmony instance and uses reflection to construct each concrete PatchBase subclass in this
 * assembly that has a constructor taking a Harmony. After that it registers a custom terminal
 * puzzle and a custom event, and calls PatchBase.PatchAll last, so every patch object exists
 * before patching starts. Unload clears the type registry and removes the patches before handing
 * back to the base class.
 */
using BepInEx;
using BepInEx.IL2CPP;
using Fendavex.CustomSyringes;
using Fendavex.CustomTerminalPuzzles;
using Fendavex.RundownExperiment.IL2CPP;
using Fendavex.RundownExperiment.Objectives.B2;
using Fendavex.RundownExperiment.Patches;
using Fendavex.RundownExperiment.Syringes;
using Fendavex.RundownExperiment.UI;
using Fendavex.RundownExperiment.Utilities;
using Fendavex.RundownExperiment.Utils;
using Fendavex.RundownExperiment;
using HarmonyLib;
using System;
using System.Reflection;
using UnityEngine;

namespace RundownExperimentCore
{
    /// <summary>
    /// BepInEx loads this plugin only when all three listed plugins are present, and the terminal
    /// puzzle and event registrations in Load call into two of them.
    /// </summary>
    [BepInPlugin(GUID, NAME, VERSION)]
    [BepInDependency("dev.fendavex.gtfo.CustomSyringes", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("dev.fendavex.gtfo.CustomTerminalPuzzles", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("dev.fendavex.gtfo.CustomLevelProgression", BepInDependency.DependencyFlags.HardDependency)]
    public class RundownExperimentPlugin : RundownExperimentCoreMain
    {
        public const string GUID = "dev.fendavex.gtfo.RundownExperimentCore";
        public const string NAME = "Rundown Experiment Core";
        public const string VERSION = "1.0.0";
        public const string AUTHOR = "Fendavex";

        /// <summary>
        /// Shared Harmony instance, created in Load and handed to every patch constructor.
        /// </summary>
        internal static Harmony harmony;

        public override void Load()
        {
            // The first generation's hooks, custom packets, syringes and puzzles 75 and 78.
            base.Load();

            Il2CppTypeRegistry.Load();
            // CoroutineHandler has to be registered with the type registry before the AddComponent
            // call below can attach it.
            Il2CppTypeRegistry.Register<CoroutineHandler>();

            // Register coroutine handler
            GameObject gameObject = new GameObject("Coroutine Handler");
            gameObject.AddComponent<CoroutineHandler>();
            // Keeps the handler object alive across scene loads.
            GameObject.DontDestroyOnLoad(gameObject);
            Il2CppTypeRegistry.Register<B2PuzzleComponent>();

            Il2CppTypeRegistry.Register<UI_IntroBase>();
            Il2CppTypeRegistry.Register<UI_IntroLoading>();
            Il2CppTypeRegistry.Register<UI_IntroVideo>();
            Il2CppTypeRegistry.Register<UI_IntroChangelog>();
            Il2CppTypeRegistry.Register<Fendavex.RundownExperiment.CoolStuff.IntroManager>();
            Il2CppTypeRegistry.Register<Fendavex.RundownExperiment.Objectives.D2.D2PlayerRadiationComponent>();

            harmony = new Harmony(GUID);
            // Create an instance of every patch class that has a constructor taking a Harmony instance
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                Type[] types = assembly.GetTypes();
                Type targetType = typeof(PatchBase);
                foreach (Type type in types)
                {
                    // Only concrete types assignable to PatchBase are considered, and abstract
                    // ones are skipped without a log line.
                    if (targetType.IsAssignableFrom(type) && !type.IsAbstract)
                    {
                        // Looks for a public instance constructor that takes exactly one Harmony.
                        // Types without one get a warning and are never instantiated.
                        var targetConstructor = type.GetConstructor(new Type[] { typeof(Harmony) });
                        if (targetConstructor != null)
                        {
                            try
                            {
                                // The new instance is not stored here. If a constructor throws,
                                // the error is logged and the loop moves on to the next type.
                                targetConstructor.Invoke(new object[] { harmony });
                                Log.LogInfo($"Created instance of patch '{type.FullName}'");
                            }
                            catch (Exception e)
                            {
                                Log.LogError($"Failed to create instance of Patch type '{type.FullName}'\nException: {e}");
                            }
                        }
                        else
                        {
                            Log.LogWarning($"Skipping '{type.FullName}' as it doesn't have a proper harmony constructor");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure here (for example from GetTypes) is logged, and loading continues
                // without the remaining patches.
                Log.LogError($"Failed getting patches: " + e);
            }
            // Checks whether the native class pointer for CM_PopupOverlay has been resolved. A
            // zero pointer is only logged, and loading continues.
            if (UnhollowerBaseLib.Il2CppClassPointerStore<CellMenu.CM_PopupOverlay>.NativeClassPtr == IntPtr.Zero)
            {
                Log.LogError("Bruh there's no native class pointer");
            }
            // The puzzle ID must not collide with IDs used by other registrations.
            CustomTerminalPuzzleHandler.RegisterCustomPuzzle<B2TerminalPuzzle>(5111);
            CustomLevelProgression.CustomEvents.CustomEvent.Register(new Fendavex.RundownExperiment.Objectives.D2.D2AddRadiationComponentEvent());

            // Runs after every patch object above has been constructed.
            PatchBase.PatchAll();

        }

        public override bool Unload()
        {
            // Clears the registered types and removes the patches before the base class unloads.
            Il2CppTypeRegistry.Unload();
            PatchBase.UnpatchAll();

            return base.Unload();
        }
    }
}
