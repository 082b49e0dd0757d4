/*
 * Harmony hooks that route weapon firing into WeaponManager. Prefixes on Fire for BulletWeapon,
 * BulletWeaponSynced and Shotgun, and postfixes on Fire for those three plus ShotgunSynced, all
 * end in the two BulletWeaponPatch_Fire* Invoke methods. These pass the weapon and its
 * resetRecoilSimilarity flag to WeaponManager.Internal_InvokeFirePrefix or
 * Internal_InvokeFirePostfix. A last prefix only logs a message whenever
 * BulletWeaponArchetype.ShotDelay is called.
 */
using Enemies;
using Gear;
using GameData;
using HarmonyLib;
using Player;
using Fendavex.RundownExperiment.Utilities;
using Fendavex.RundownExperiment.Weapons;
using System;
using System.Reflection.Emit;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Fendavex.RundownExperiment.Patches.Gear
{
    internal class BulletWeaponPatch_FirePrefix : CustomPatch
    {
        public BulletWeaponPatch_FirePrefix(Harmony harmony) : base(harmony, PatchType.Prefix, typeof(BulletWeapon), "Fire") {}

        /// <summary>
        /// Harmony treats a false return from a prefix as a request to skip the original Fire, so
        /// WeaponManager's answer decides whether the shot happens.
        /// </summary>
        public static bool Invoke(BulletWeapon __instance, bool resetRecoilSimilarity) 
        {
            return WeaponManager.Internal_InvokeFirePrefix(__instance, resetRecoilSimilarity);
        }
    }

    internal class BulletWeaponSyncedPatch_FirePrefix : CustomPatch
    {
        public BulletWeaponSyncedPatch_FirePrefix(Harmony harmony) : base(harmony, PatchType.Prefix, typeof(BulletWeaponSynced), "Fire") {}

        public static bool Invoke(BulletWeaponSynced __instance, bool resetRecoilSimilarity)
        {
            // The synced and shotgun hooks reuse the BulletWeapon handler, so prefix behaviour for
            // every patched type changes in one place.
            return BulletWeaponPatch_FirePrefix.Invoke(__instance, resetRecoilSimilarity);
        }
    }

    internal class ShotgunPatch_FirePrefix : CustomPatch
    {
        public ShotgunPatch_FirePrefix(Harmony harmony) : base(harmony, PatchType.Prefix, typeof(Shotgun), "Fire") {}

        public static bool Invoke(Shotgun __instance, bool resetRecoilSimilarity)
        {
            return BulletWeaponPatch_FirePrefix.Invoke(__instance, resetRecoilSimilarity);
        }
    }

    internal class BulletWeaponPatch_FirePostfix : CustomPatch
    {
        public BulletWeaponPatch_FirePostfix(Harmony harmony) : base(harmony, PatchType.Postfix, typeof(BulletWeapon), "Fire") {}

        /// <summary>
        /// Harmony still runs postfixes when a prefix has skipped the original, so this reaches
        /// WeaponManager whether or not the shot was fired.
        /// </summary>
        public static void Invoke(BulletWeapon __instance, bool resetRecoilSimilarity)
        {
            WeaponManager.Internal_InvokeFirePostfix(__instance, resetRecoilSimilarity);
        }
    }

    internal class BulletWeaponSyncedPatch_FirePostfix : CustomPatch
    {
        public BulletWeaponSyncedPatch_FirePostfix(Harmony harmony) : base(harmony, PatchType.Postfix, typeof(BulletWeaponSynced), "Fire") {}

        public static void Invoke(BulletWeaponSynced __instance, bool resetRecoilSimilarity)
        {
            BulletWeaponPatch_FirePostfix.Invoke(__instance, resetRecoilSimilarity);
        }
    }

    internal class ShotgunPatch_FirePostfix : CustomPatch
    {
        public ShotgunPatch_FirePostfix(Harmony harmony) : base(harmony, PatchType.Postfix, typeof(Shotgun), "Fire") {}

        public static void Invoke(Shotgun __instance, bool resetRecoilSimilarity)
        {
            BulletWeaponPatch_FirePostfix.Invoke(__instance, resetRecoilSimilarity);
        }
    }

    internal class ShotgunSyncedPatch_FirePostfix : CustomPatch
    {
        public ShotgunSyncedPatch_FirePostfix(Harmony harmony) : base(harmony, PatchType.Postfix, typeof(ShotgunSynced), "Fire") {}

        public static void Invoke(ShotgunSynced __instance, bool resetRecoilSimilarity)
        {
            BulletWeaponPatch_FirePostfix.Invoke(__instance, resetRecoilSimilarity);
        }
    }

    internal class BulletWeaponArchetype_ShotDelayPatch : CustomPatch
    {
        public BulletWeaponArchetype_ShotDelayPatch(Harmony harmony) : base(harmony, PatchType.Prefix, typeof(BulletWeaponArchetype), "ShotDelay") { }

        /// <summary>
        /// Takes no parameters and returns void, so it cannot change the delay; it only writes a
        /// log line each time the game computes one.
        /// </summary>
        public static void Invoke()
        {
            Log.Message("Calculate shot delay");
        }
    }
}
