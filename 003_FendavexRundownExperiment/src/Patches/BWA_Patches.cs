/*
 * Hooks the game's bullet weapon archetype so that a custom BWA_IncreasingFireRate can replace it
 * for one fire mode. SetupArchetypePatch swaps in the custom archetype when a weapon is set up.
 * After that, each patched archetype method uses TryCast to check whether the instance is the
 * custom type and, if so, hands control to its matching Override_ method. No patch is installed
 * unless the custom type registers successfully.
 */
using Fendavex.RundownExperiment.CustomWeapons;
using GameData;
using Gear;
using HarmonyLib;
using UnityEngine;

namespace Fendavex.RundownExperiment.Patches
{
    internal class BWA_Patches : CustomPatch
    {
        public BWA_Patches(Harmony harmony) : base(harmony) { }

        public override void Patch()
        {
            // If registration fails, no hooks are created and every weapon uses the game's own
            // archetype logic.
            if (TryRegisterType<BWA_IncreasingFireRate>())
            {
                // Postfixes run after the game's own method, so the custom archetype adds to the
                // normal handling of these events.
                CreatePatch(typeof(BulletWeaponArchetype), typeof(BWA_Patches), "OnWield", postfix: "OnWieldPatch");
                CreatePatch(typeof(BulletWeaponArchetype), typeof(BWA_Patches), "OnUnWield", postfix: "OnUnWieldPatch");
                
                CreatePatch(typeof(BulletWeaponArchetype), typeof(BWA_Patches), "OnStopFiring", postfix: "OnStopFiringPatch");
                CreatePatch(typeof(BulletWeaponArchetype), typeof(BWA_Patches), "OnStartFiring", postfix: "OnStartFiringPatch");
                CreatePatch(typeof(BulletWeaponArchetype), typeof(BWA_Patches), "OnFireShotEmptyClip", postfix: "OnFireShotEmptyClipPatch");
                CreatePatch(typeof(BulletWeaponArchetype), typeof(BWA_Patches), "OnFireShot", postfix: "OnFireShotPatch");

                CreatePatch(typeof(BulletWeaponArchetype), typeof(BWA_Patches), "BurstIsDone", prefix: "BurstIsDonePatch");
                CreatePatch(typeof(BulletWeaponArchetype), typeof(BWA_Patches), "PreFireCheck", prefix: "PreFireCheckPatch");

                CreatePatch(typeof(BulletWeapon), typeof(BWA_Patches), "SetupArchetype", prefix: "SetupArchetypePatch");
            }
        }

        static internal void OnWieldPatch(BulletWeaponArchetype __instance)
        {
            // TryCast gives null when the archetype is not the custom type, so other weapons pass
            // straight through.
            var instance = __instance.TryCast<BWA_IncreasingFireRate>();
            if (instance != null)
                instance.Override_OnWield();
        }

        static internal void OnUnWieldPatch(BulletWeaponArchetype __instance)
        {
            var instance = __instance.TryCast<BWA_IncreasingFireRate>();
            if (instance != null)
                instance.Override_OnUnWield();
        }

        static internal void OnStopFiringPatch(BulletWeaponArchetype __instance)
        {
            var instance = __instance.TryCast<BWA_IncreasingFireRate>();
            if (instance != null)
                instance.Override_OnStopFiring();
        }

        static internal void OnStartFiringPatch(BulletWeaponArchetype __instance)
        {
            var instance = __instance.TryCast<BWA_IncreasingFireRate>();
            if (instance != null)
                instance.Override_OnStartFiring();
        }

        static internal void OnFireShotEmptyClipPatch(BulletWeaponArchetype __instance)
        {
            var instance = __instance.TryCast<BWA_IncreasingFireRate>();
            if (instance != null)
                instance.Override_OnFireShotEmptyClip();
        }

        static internal void OnFireShotPatch(BulletWeaponArchetype __instance)
        {
            var instance = __instance.TryCast<BWA_IncreasingFireRate>();
            if (instance != null)
                instance.Override_OnFireShot();
        }

        /// <summary>
        /// Returning false makes Harmony skip the game's BurstIsDone and use the value placed in
        /// __result. For any other archetype the patch returns true and the original runs.
        /// </summary>
        static internal bool BurstIsDonePatch(BulletWeaponArchetype __instance, ref bool __result)
        {
            var instance = __instance.TryCast<BWA_IncreasingFireRate>();
            if (instance != null)
            {
                __result = instance.Override_BurstIsDone();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same pattern as BurstIsDonePatch: for the custom archetype, its own check alone decides
        /// whether a shot may fire.
        /// </summary>
        static internal bool PreFireCheckPatch(BulletWeaponArchetype __instance, ref bool __result)
        {
            var instance = __instance.TryCast<BWA_IncreasingFireRate>();
            if (instance != null)
            {
                __result = instance.Override_PreFireCheck();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces SetupArchetype only for fire mode value 4. It builds the custom archetype from
        /// the weapon's data, runs its Setup, calls SetOwner when an owner exists, then returns
        /// false so the game's version does not build a second archetype. When the archetype data
        /// is null or the fire mode is any other value, it returns true and the game's setup runs.
        /// </summary>
        static internal bool SetupArchetypePatch(BulletWeapon __instance)
        {
            if (__instance.ArchetypeData != null)
            {
                switch (__instance.ArchetypeData.FireMode)
                {
                    case (eWeaponFireMode)4:
                        __instance.m_archeType = new BWA_IncreasingFireRate(__instance.ArchetypeData);
                        break;
                    default:
                        return true;
                }

                __instance.m_archeType.Setup(__instance);
                if (__instance.Owner != null) __instance.m_archeType.SetOwner(__instance.Owner);
                return false;
            }
            return true;
        }
    }
}
