/*
 * Harmony patches that send every step of the syringe-apply coroutine through the custom handler,
 * and empty its tracked list on entering the lobby.
 */
namespace Fendavex.CustomSyringes
{
    internal static class CustomSyringeHooks
    {

        [HarmonyLib.HarmonyPatch(typeof(SyringeFirstPerson._ApplySyringe_d__18), nameof(SyringeFirstPerson._ApplySyringe_d__18.MoveNext))]
        private static class MoveNextSyringeFPHook
        {
            /// <summary>
            /// Harmony runs the game's MoveNext only when this returns true; on false, __result
            /// becomes the return value.
            /// </summary>
            public static bool Prefix(SyringeFirstPerson._ApplySyringe_d__18 __instance, ref bool __result)
            {
                return CustomSyringeHandler.InvokeMoveNextOnApplySyringe(__instance, ref __result);
            }
        }

        [HarmonyLib.HarmonyPatch(typeof(GS_Lobby), nameof(GS_Lobby.Enter))]
        private static class LobbyEnterHook
        {
            /// <summary>
            /// Clears wrappers that never reached their cleanup step.
            /// </summary>
            public static void Postfix()
            {
                CustomSyringeHandler.ClearSyringeList();
            }
        }
    }
}
