/*
 * Forwards BulletWeapon's wield and unwield events to WeaponManager. OnWield and OnUnWield each
 * get a prefix and a postfix. Harmony uses the prefix's returned bool to decide whether the game's
 * method runs: true runs it and false skips it. The postfix runs afterwards, and Harmony still
 * calls it even when a prefix skipped the original.
 */
using UnityEngine;
using Gear;

namespace Fendavex.RundownExperiment.Patches.Gear
{
    internal class BulletWeaponPatch_OnUnWieldPostfix : CustomPatch
    {
        public BulletWeaponPatch_OnUnWieldPostfix(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(BulletWeapon), "OnUnWield") { }

        public static void Invoke(BulletWeapon __instance)
        {
            Fendavex.RundownExperiment.Weapons.WeaponManager.Internal_InvokeOnUnWieldPostfix(__instance);
        }
    }

    internal class BulletWeaponPatch_OnUnWieldPrefix : CustomPatch
    {
        public BulletWeaponPatch_OnUnWieldPrefix(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Prefix, typeof(BulletWeapon), "OnUnWield") { }

        /// <summary>
        /// WeaponManager's answer is passed back unchanged, so WeaponManager alone decides whether
        /// the game's OnUnWield runs.
        /// </summary>
        public static bool Invoke(BulletWeapon __instance)
        {
            return Fendavex.RundownExperiment.Weapons.WeaponManager.Internal_InvokeOnUnWieldPrefix(__instance);
        }
    }

    internal class BulletWeaponPatch_OnWieldPostfix : CustomPatch
    {
        public BulletWeaponPatch_OnWieldPostfix(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(BulletWeapon), "OnWield") { }

        public static void Invoke(BulletWeapon __instance)
        {
            Fendavex.RundownExperiment.Weapons.WeaponManager.Internal_InvokeOnWieldPostfix(__instance);
        }
    }

    internal class BulletWeaponPatch_OnWieldPrefix : CustomPatch
    {
        public BulletWeaponPatch_OnWieldPrefix(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Prefix, typeof(BulletWeapon), "OnWield") { }

        public static bool Invoke(BulletWeapon __instance)
        {
            return Fendavex.RundownExperiment.Weapons.WeaponManager.Internal_InvokeOnWieldPrefix(__instance);
        }
    }
}
