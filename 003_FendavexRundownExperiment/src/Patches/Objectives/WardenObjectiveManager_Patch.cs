/*
 * Hooks WardenObjectiveManager into CustomObjectiveManager. The two check postfixes consult the
 * custom manager only when the game's result is false, so failure and completion become true if
 * either side says so. Prefixes returning false take over the status check and the item-collection
 * text entirely. Level cleanup and item registration let the game act first and then notify the
 * custom manager.
 */
using UnityEngine;
using LevelGeneration;
using Fendavex.RundownExperiment.Objectives;

namespace Fendavex.RundownExperiment.Patches.Objectives
{
    internal class CheckExpeditionFailed_Patch : CustomPatch
    {
        public CheckExpeditionFailed_Patch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(WardenObjectiveManager), "CheckExpeditionFailed") { }
        public static void Invoke(ref bool __result)
        {
            // Example: the game reports false and CustomObjectiveManager reports true, so the
            // expedition counts as failed; if the game already reports true, the custom check is
            // not called.
            if(!__result)
            {
                __result = CustomObjectiveManager.CheckExpeditionFailed();
            }
        }
    }

    internal class CheckWardenObjectiveCompleted_Patch : CustomPatch
    {
        public CheckWardenObjectiveCompleted_Patch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(WardenObjectiveManager), "CheckWardenObjectiveCompleted") { }
        public static void Invoke(LG_LayerType layer, ref bool __result)
        {
            if (!__result)
            {
                __result = CustomObjectiveManager.CheckWardenObjectiveCompleted(layer);
            }
        }
    }

    internal class CheckWardenObjectiveStatus_Patch : CustomPatch
    {
        public CheckWardenObjectiveStatus_Patch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Prefix, typeof(WardenObjectiveManager), "CheckWardenObjectiveStatus") { }

        /// <summary>
        /// Every argument of the game's method is passed on unchanged, and returning false means
        /// the game's own status handling never runs.
        /// </summary>
        public static bool Invoke(WardenObjectiveManager __instance, bool isRecall, LG_LayerType layer, pWardenObjectiveState newState, eWardenObjectiveStatus oldStatus, eWardenObjectiveStatus newStatus, int oldIndex, int newIndex, eWardenSubObjectiveStatus oldSub, eWardenSubObjectiveStatus newSub)
        {
            CustomObjectiveManager.CheckWardenObjectiveStatus(__instance, isRecall, layer, newState, oldStatus, newStatus, oldIndex, newIndex, oldSub, newSub);
            return false;
        }
    }

    internal class OnLevelCleanup_Patch : CustomPatch
    {
        public OnLevelCleanup_Patch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(WardenObjectiveManager), "OnLevelCleanup") { }
        public static void Invoke() => CustomObjectiveManager.OnLevelCleanup();
    }

    internal class RegisterObjectiveItemForCollection_Patch : CustomPatch
    {
        public RegisterObjectiveItemForCollection_Patch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(WardenObjectiveManager), "RegisterObjectiveItemForCollection") { }
        
        public static void Invoke(LG_LayerType layer)
        {
            // Only the layer is forwarded; from this path the item argument is always null and the
            // last flag always true.
            CustomObjectiveManager.RegisterObjectiveItemForCollection(layer, null, true);
        }
    }

    internal class UpdateObjectiveItemCollectionTextFragment_Patch : CustomPatch
    {
        public UpdateObjectiveItemCollectionTextFragment_Patch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Prefix, typeof(WardenObjectiveManager), "UpdateObjectiveItemCollectionTextFragment") { }

        public static bool Invoke(LG_LayerType layer)
        {
            CustomObjectiveManager.UpdateObjectiveItemCollectionTextFragment(layer);
            return false;
        }
    }
}
