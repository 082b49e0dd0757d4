/*
 * Changes the game's intro and startup menu. A postfix on CM_PageIntro.SetPageActive hides the
 * startup screen and sets the intro step back to StartupScreen whenever the page becomes active. A
 * prefix on CM_StartupScreen.Setup replaces that method entirely. It wires the screen's buttons to
 * open fixed web pages, relabels two of them, makes the copy-ID button copy the local SteamManager
 * player ID, and then hides that button.
 */
using System;
using CellMenu;
using AK;

using Fendavex.RundownExperiment.Utilities;
using Fendavex.RundownExperiment.IL2CPPUtils;
using UnityEngine;

namespace Fendavex.RundownExperiment.Patches.CM
{
    internal class CM_PageIntro_SetPageActivePatch : CustomPatch
    {
        public CM_PageIntro_SetPageActivePatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Postfix, typeof(CM_PageIntro), "SetPageActive") { }
        public static void Invoke(CM_PageIntro __instance, bool active)
        {
            // Deactivation is left alone; the patch acts only when the page is being shown.
            if (active)
            {
                __instance.m_startupScreen.SetVisible(false);
                __instance.m_step = CM_IntroStep.StartupScreen;
            }
        }
    }

    internal class CM_StartupScreen_SetupPatch : CustomPatch
    {
        public CM_StartupScreen_SetupPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Prefix, typeof(CM_StartupScreen), "Setup") { }

        public static bool Invoke(CM_StartupScreen __instance)
        {
            __instance.m_btnDiscord.OnBtnPressCallback += new Action<int>(id => Application.OpenURL("https://discord.com/invite/example"));
            __instance.m_btnDiscord.SetText("Discord");

            __instance.m_btnOvertone.OnBtnPressCallback += new Action<int>(id => Application.OpenURL("https://gtfo.overtone.app"));
            
            __instance.m_btnBug.OnBtnPressCallback += new Action<int>(id => Application.OpenURL("https://10chambers.atlassian.net/secure/CreateIssue.jspa?issuetype=10006&pid=10001"));
            
            __instance.m_btnRoadmap.OnBtnPressCallback += new Action<int>(id => Application.OpenURL("https://discord.gg/example-roadmap"));
            __instance.m_btnRoadmap.SetText("RE Roadmap");
            
            __instance.m_btnCopySteamID.OnBtnPressCallback += new Action<int>(id =>
            {
                GUIUtility.systemCopyBuffer = SteamManager.LocalPlayerID.ToString();
                Debug.Log($"StartupScreen copied player id: {GUIUtility.systemCopyBuffer}");
            });
            __instance.m_btnCopySteamID.SetVisible(false);
            
            // False tells Harmony to skip the game's own Setup, so only the wiring above is
            // applied.
            return false;
        }
    }
}
