/*
 * Replaces the melee attack-hit state's Exit. It logs when the weapon's debug flag is on, zeroes
 * the GearPartHolder's local rotation, and returns false so the game's own Exit is skipped.
 */
using UnityEngine;
using Gear;

namespace Fendavex.RundownExperiment.Patches.Gear
{
    internal class MWS_AttackHitPatch : CustomPatch
    {
        public MWS_AttackHitPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Prefix, typeof(MWS_AttackHit), "Exit") { }

        public static bool Invoke(MWS_AttackHit __instance)
        {
            if (__instance.m_weapon.DEBUG_ENABLED) Debug.Log("MeleeWeaponFirstPerson.MWS_AttackHit Exit");
            __instance.m_weapon.GearPartHolder.transform.localEulerAngles = Vector3.zero;

            return false;
        }
    }
}
