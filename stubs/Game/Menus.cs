// Stand-in for the game's menus, HUD and boot flags (CellMenu, global): menu pages and the focus state that shows
// them, the GUI layers the plug-ins write messages to (they keep what was written; the warden intel hides after
// its duration), PlayFab's log-in, the item spawner and asset shards being ready, and the game's global settings.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum eCM_MenuPage
{
    Startup,
    RundownOverlay
}

public enum CM_IntroStep
{
    StartupScreen
}

public enum ePUIMessageStyle
{
    Default,
    DEFAULT = Default,
    Error,
    Warning,
    GlitchSimple,
    HEADER,
    ProgressBar,
    Progress_BRIGHT
}

public class FocusStateManager
{
    public static eCM_MenuPage? CurrentPage;

    public static void EnterMenu(eCM_MenuPage gotoPage) => CurrentPage = gotoPage;
}

public class PUI_WardenIntel : MonoBehaviour
{
    public string m_text;

    public bool m_visible;

    public float m_visibleDuration;

    public void SetWardenObjectiveText(string text) => m_text = text;

    public void SetVisible(bool visible, float duration)
    {
        m_visible = visible;
        m_visibleDuration = duration;
    }

    // Shown text hides once its duration is over.
    private void Update()
    {
        if (m_visible && (m_visibleDuration -= Time.deltaTime) <= 0f)
        {
            m_visible = false;
        }
    }
}

public class PUI_InteractionLayer
{
    public bool MessageVisible;
    public bool MessageTimerVisible;
    public bool TimerVisible;
    public bool InteractPromptVisible;
    public string m_message;
    public ePUIMessageStyle m_messageStyle;
    public float m_messageTimer;
    public float m_timer;
    public float m_timerAlphaMul = 1f;
    public string m_interactPrompt;

    public void SetMessage(string message, ePUIMessageStyle style, int priority = -1)
    {
        m_message = message;
        m_messageStyle = style;
    }

    public void SetMessageTimer(float progress) => m_messageTimer = progress;

    public void SetTimer(float progress) => m_timer = progress;

    public void SetTimerAlphaMul(float mul) => m_timerAlphaMul = mul;

    public void TimerFlash(float flash) { }

    public void SetInteractPrompt(string message, string buttonText, ePUIMessageStyle style) => m_interactPrompt = message + " " + buttonText;
}

public class PUI_CrosshairLayer
{
    public readonly List<Vector3> m_hitIndicators = new();

    public void ShowHitIndicator(Vector3 position, bool isWeakspot, bool dies, bool isSpecial) => m_hitIndicators.Add(position);
}

public class PUI_PlayerLayer
{
    public PUI_WardenIntel m_wardenIntel = new GameObject("WardenIntel").AddComponent<PUI_WardenIntel>();
}

public static class GuiManager
{
    public static PUI_InteractionLayer InteractionLayer = new();

    public static PUI_CrosshairLayer CrosshairLayer = new();

    public static PUI_PlayerLayer PlayerLayer = new();
}

public static class PlayFabManager
{
    public static bool LoggedIn;

    public static bool GlobalTitleDataLoaded;

    public static bool TryGetStartupScreenData(string key, out string data)
    {
        data = key;
        return GlobalTitleDataLoaded;
    }
}

public static class ItemSpawnManager
{
    public static bool ReadyToSpawnItems;
}

public class Globals
{
    public static Globals Global = new();

    public bool SkipIntro = true;

    public bool ShowStartupScreen;

    public string StartupScreenKeyToLoad = "StartupScreen";
}

namespace CellMenu
{
    public class CM_Item : MonoBehaviour
    {
        public string m_text;

        public Action<int> OnBtnPressCallback;

        public void SetText(string text) => m_text = text;

        public void SetVisible(bool visible) => gameObject.SetActive(visible);
    }

    public class CM_PageBase : MonoBehaviour
    {
        public void SetVisible(bool visible) => gameObject.SetActive(visible);
    }

    public class CM_StartupScreen : CM_PageBase
    {
        public CM_Item m_btnStart = NewButton();
        public CM_Item m_btnDiscord = NewButton();
        public CM_Item m_btnOvertone = NewButton();
        public CM_Item m_btnBug = NewButton();
        public CM_Item m_btnRoadmap = NewButton();
        public CM_Item m_btnCopySteamID = NewButton();
        public string m_text;

        private static CM_Item NewButton() => new GameObject("Button").AddComponent<CM_Item>();

        public void SetText(string txt) => m_text = txt;

        public void Setup() { }
    }

    public class CM_PageIntro : CM_PageBase
    {
        public CM_StartupScreen m_startupScreen;

        public CM_IntroStep m_step;

        /// <summary>
        /// Shows the page: the startup screen is set up with the game's text.
        /// </summary>
        public void SetPageActive(bool active)
        {
            if (active)
            {
                m_startupScreen.Setup();
                m_startupScreen.SetText("Connecting to the servers...");
                m_startupScreen.SetVisible(true);
            }
        }
    }

    public class CM_PageRundown_New : CM_PageBase
    {
        public void PlaceRundown() { }
    }

    public class CM_PopupOverlay : MonoBehaviour
    {
        public CM_PopupOverlay() { }

        public CM_PopupOverlay(IntPtr pointer) : base(pointer) { }

        public void Setup() { }
    }
}
