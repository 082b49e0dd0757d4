/*
 * Holds the game back from entering the startup menu until the mod's intro has finished. A prefix
 * on FocusStateManager.EnterMenu creates IntroManager the first time it is needed. For the Startup
 * page, the game's EnterMenu then runs only once IntroManager reports IntroDone.
 */
using AK;
using ChainedPuzzles;
using CellMenu;
using GameData;
using UnityEngine;
using Fendavex.RundownExperiment.IL2CPPUtils;

using Fendavex.RundownExperiment.CoolStuff;
using Fendavex.RundownExperiment.Objectives.C1;
using Fendavex.RundownExperiment.UI;

namespace Fendavex.RundownExperiment.Patches.GameStates
{
    internal class FocusStateManager_EnterMenuPatch : CustomPatch
    {
        public FocusStateManager_EnterMenuPatch(HarmonyLib.Harmony harmony) : base(harmony, PatchType.Prefix, typeof(FocusStateManager), "EnterMenu") { }

        public static bool Invoke(eCM_MenuPage gotoPage)
        {
            if(gotoPage == eCM_MenuPage.Startup)
            {
                if (!IntroManager.ManagerCreated)
                {
                    IntroManager.Create();
                }

                return IntroManager.IntroDone;
            }
            
            // Every other menu page passes straight through to the game's EnterMenu.
            return true;
        }
    }
}
