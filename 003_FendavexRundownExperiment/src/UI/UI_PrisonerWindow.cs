/*
 * Popup overlay whose parameterless constructor allocates a native CM_PopupOverlay object through
 * il2cpp_object_new; its Setup ignores the argument and calls the base Setup.
 */
using CellMenu;
using System;
using UnhollowerBaseLib;

namespace Fendavex.RundownExperiment.UI
{
    public class UI_PrisonerWindow : CM_PopupOverlay
    {
        public UI_PrisonerWindow() : this(UnhollowerBaseLib.IL2CPP.il2cpp_object_new(Il2CppClassPointerStore<CM_PopupOverlay>.NativeClassPtr))
        {
        }

        public UI_PrisonerWindow(IntPtr value) : base(value) { }

        public  void Setup(object shit)
        {
            base.Setup();
        }
    }
}
