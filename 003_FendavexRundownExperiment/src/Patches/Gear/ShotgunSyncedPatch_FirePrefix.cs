/*
 * Gives ShotgunSynced.Fire the bullet-weapon prefix logic by handing the shotgun and its recoil
 * flag to BulletWeaponPatch_FirePrefix.Invoke. That call's bool decides whether the game's Fire
 * runs.
 */
using UnityEngine;
using Gear;

namespace Fendavex.RundownExperiment.Patches.Gear
{
    internal class ShotgunSyncedPatch_FirePrefix : CustomPatch
    {
        public ShotgunSyncedPatch_FirePrefix(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Prefix, typeof(ShotgunSynced), "Fire") { }

        public static bool Invoke(ShotgunSynced __instance, bool resetRecoilSimilarity)
        {
            return BulletWeaponPatch_FirePrefix.Invoke(__instance, resetRecoilSimilarity);
        }
    }
}
