/*
 * Base class for the reactor states: it has no-op Enter, Update and Exit hooks and shared helpers
 * that drive the GUI message, the timer's visibility and the timer bar.
 */
using UnityEngine;

namespace Fendavex.RundownExperiment.TerminalPuzzles
{
    public class C1R_Base
    {
        public C1ExtendedReactorPuzzle reactor;

        public C1R_Base(C1ExtendedReactorPuzzle reactor)
        {
            this.reactor = reactor;
        }

        public virtual void Enter() { }
        public virtual void Update() { }
        public virtual void Exit() { }

        /// <summary>
        /// Rounds to whole seconds first and then splits them, e.g. 125.4 becomes 125 and then
        /// [02:05].
        /// </summary>
        public string GetTimeString(float seconds)
        {
            int sec = Mathf.RoundToInt(seconds);
            int min = sec / 60;
            sec -= min * 60;
            return "[" + min.ToString().PadLeft(2, '0') + ":" + sec.ToString().PadLeft(2, '0') + "]";
        }

        public void SetComponentsVisible(bool messageVisible, bool timerVisible)
        {
            GuiManager.InteractionLayer.TimerVisible = timerVisible;
            GuiManager.InteractionLayer.SetVisible(messageVisible);
        }

        public void SetTimerProgress(float progress)
        {
            GuiManager.InteractionLayer.SetTimer(progress);
        }

        public void SetGUIMessage(string message, ePUIMessageStyle style = ePUIMessageStyle.HEADER)
        {
            GuiManager.InteractionLayer.SetMessage(message, style, -1);
        }
    }
}
