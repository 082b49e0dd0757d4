/*
 * Replaces the CustomGeomorphPrefab getter while the override is active. It returns the
 * datablock's geomorph for the zone's CustomGeomorph and sub-complex. It returns null when the
 * zone has no custom prefab or the lookup finds nothing, without falling back to the game's
 * getter.
 */
using HarmonyLib;
using LevelGeneration;
using UnityEngine;

namespace MultiComplexes.Patches
{
    [HarmonyPatch(typeof(LG_ZoneSettings), nameof(LG_ZoneSettings.CustomGeomorphPrefab), MethodType.Getter)]
    public class LG_ZoneSettingsPatch
    {
        public static bool Prefix(LG_ZoneSettings __instance, ref GameObject __result)
        {
            if (Plugin.OVERRIDE_BASE_GENERATION && MultiComplexResourceSetDataBlock.TryGet(Builder.ComplexResourceSetBlock, out var multiComplexDataBlock))
            {
                if (__instance.HasCustomGeomorphPrefab)
                {
                    var geo = multiComplexDataBlock.GetCustomGeomorph(__instance.m_zoneData.CustomGeomorph, (ExtendedSubComplex)__instance.m_zoneData.SubComplex);

                    if (geo != null)
                    {
                        __result = geo;
                        return false;
                    }
                }

                __result = null!;
                return false;
            } else
                return true;
        }
    }
}
