/*
 * A hold-to-interact component. The player presses InputAction to start a timer, keeps holding
 * while Clock.Delta accumulates, and PlayerCheckInput returns true once the timer passes
 * InteractDuration. Starting the timer records the agent's position and camera direction.
 * EvaluateTimedInteraction compares the agent against these each frame and cancels if the player
 * moved or turned too far. SetTimerActive owns the GUI timer bar, the start and cancel sounds and
 * the timer reset. PlayerDoInteract plays the end sound and raises OnInteractionTriggered for the
 * agent that started the hold. Selection sets the prompt text, and deselection cancels any running
 * hold.
 */
using AK;
using Player;
using Fendavex.RundownExperiment.Utilities;
using Fendavex.RundownExperiment.Utils;
using UnityEngine;
using System.Collections;

namespace Fendavex.RundownExperiment.Interactions
{
    public class CustomInteract_Timed : CustomInteract_Base
    {
        /// <summary>
        /// Sound event IDs posted through the lazily created CellSoundPlayer: start when the timer
        /// starts, cancel when a running timer stops, end when the interaction triggers.
        /// </summary>
        public virtual uint SFXInteractStart { get; set; } = EVENTS.REVIVELOOP;
        public virtual uint SFXInteractCancel { get; set; } = EVENTS.REVIVECANCEL;
        public virtual uint SFXInteractEnd { get; set; } = EVENTS.REVIVEEND;

        public virtual string InteractionMessage { get; set; } = "Surprise";

        /// <summary>
        /// Hold length in the same units as Clock.Delta; the timer must exceed it for
        /// PlayerCheckInput to succeed.
        /// </summary>
        public virtual float InteractDuration { get => m_interactDuration; set => m_interactDuration = value; }
        private float m_interactDuration = 0.6f;

        /// <summary>
        /// Minimum dot product between the start and current camera forward; for unit vectors, 0.5
        /// allows turning up to 60 degrees.
        /// </summary>
        private float m_minCamDotAllowed = 0.5f;
        /// <summary>
        /// Largest distance the agent may move from where the hold started before it aborts.
        /// </summary>
        private float m_maxMoveDisAllowed = 2f;

        /// <summary>
        /// Agent that began the hold or called PlayerDoInteract; SetTimerActive(true) reads it, so
        /// it must be set first.
        /// </summary>
        protected Player.PlayerAgent m_interactionSourceAgent;

        protected bool m_timerIsActive;
        private float m_interactionTimer;

        private CellSoundPlayer m_sound;

        public bool AbortOnDotOrDistanceDiff { get; set; } = true;
        /// <summary>
        /// Whether this component last made the shared prompt visible, so it only hides a prompt it
        /// showed.
        /// </summary>
        protected bool m_hasShownInteractionPrompt;

        public event System.Action OnInteractionEvaluationAbort;
        public event System.Action<PlayerAgent> OnInteractionTriggered;
        public event System.Action<PlayerAgent, bool> OnInteractionSelected;

        /// <summary>
        /// Extra veto on interaction; with no subscriber the result is true, and with several
        /// subscribers only the last handler's result counts.
        /// </summary>
        public event System.Func<PlayerAgent, bool> ExternalPlayerCanInteract;

        public virtual uint SFXInteractTrigger { get; set; }

        /// <summary>
        /// Progress fraction clamped to 1, e.g. timer 0.3 with duration 0.6 gives 0.5.
        /// </summary>
        public float InteractionTimerRel => Mathf.Min(m_interactionTimer / InteractDuration, 1f);

        /// <summary>
        /// Subclasses return false to block input, which also cancels a running hold.
        /// </summary>
        protected virtual bool InternalAllowInput => true;

        public bool TimerIsActive => m_timerIsActive;

        public CustomInteract_Timed(System.IntPtr value) : base(value) { }

        protected virtual void Start() { }

        public override bool PlayerCanInteract(PlayerAgent source)
        {
            if (!base.PlayerCanInteract(source))
                return false;
            // Runs only after the base active check passes.
            return ExternalPlayerCanInteract?.Invoke(source) ?? true;
        }

        protected override void OnSelectedChange(bool selected, PlayerAgent agent, bool forceUpdate = false)
        {
            if (selected)
                GuiManager.InteractionLayer.SetInteractPrompt(this.InteractionMessage, "Hold '" + InputMapper.GetBindingName(InputAction) + "'", ePUIMessageStyle.Default);
            // Visibility changes only when this component's shown state flips or a forced update
            // is needed, so deselecting here does not hide a prompt another interactable showed.
            if (selected && !m_hasShownInteractionPrompt || (!selected && m_hasShownInteractionPrompt) || forceUpdate)
                GuiManager.InteractionLayer.InteractPromptVisible = selected;
            m_hasShownInteractionPrompt = selected;

            OnInteractionSelected?.Invoke(agent, selected);
            if (selected)
                return;
            // Deselecting drops all progress and stops a running timer.
            this.m_interactionTimer = 0.0f;
            if (m_timerIsActive)
                this.SetTimerActive(false);
        }

        public override void SetActive(bool active)
        {
            // Stops the timer first so the GUI bar is hidden and the cancel sound plays before
            // deactivation.
            if (m_timerIsActive)
                SetTimerActive(false);
            base.SetActive(active);
        }

        public override bool PlayerCheckInput(PlayerAgent agent)
        {
            if (!this.InternalAllowInput)
            {
                if (this.m_timerIsActive)
                    this.SetTimerActive(false);
                return false;
            }
            // Idle: a button press on this frame starts a new hold for this agent.
            if (!this.m_timerIsActive)
            {
                if (InputMapper.GetButtonDown(InputAction, agent.InputFilter))
                {
                    this.m_interactionSourceAgent = agent;
                    this.SetTimerActive(true);
                    // SetTimerActive zeroes the timer, so this add makes the first frame count
                    // toward the duration.
                    this.m_interactionTimer += Clock.Delta;
                }
            }
            else if (InputMapper.GetButton(InputAction, agent.InputFilter) && this.EvaluateTimedInteraction())
            {
                // Still holding and still within the allowed movement and turn, so progress
                // advances and the GUI bar updates.
                this.m_interactionTimer += Clock.Delta;
                this.OnTimerUpdate(Mathf.Min(this.InteractionTimerRel, 1f));
                // Strictly greater, so progress must pass the duration; e.g. with 0.6 and steps of
                // 0.2, the fourth frame (0.8) completes, since 0.6 is not enough.
                if (this.m_interactionTimer > this.InteractDuration)
                {
                    // Stopping here with progress above 0.99 takes the flash-then-hide path in
                    // SetTimerActive.
                    this.SetTimerActive(false);
                    return true;
                }
            }
            else
                this.SetTimerActive(false);
            return false;
        }

        public override bool PlayerDoInteract(PlayerAgent source)
        {
            // Records the source so TriggerInteractionAction reports the right agent; always
            // returns true.
            this.m_interactionSourceAgent = source;
            this.TriggerInteractionAction();
            return true;
        }

        /// <summary>
        /// Captured by SetTimerActive(true) as the reference pose for EvaluateTimedInteraction.
        /// </summary>
        private Vector3 m_triggerStartAgentWorldPos;
        private Vector3 m_triggerStartAgentLookDir;
        protected virtual bool EvaluateTimedInteraction()
        {
            // Without a source agent the hold fails, which makes PlayerCheckInput cancel the
            // timer.
            if (m_interactionSourceAgent == null)
                return false;
            // With the abort option off, only the null check applies.
            if (this.AbortOnDotOrDistanceDiff)
            {
                float magnitude = (this.m_triggerStartAgentWorldPos - this.m_interactionSourceAgent.Position).magnitude;
                if (Vector3.Dot(this.m_interactionSourceAgent.FPSCamera.Forward, this.m_triggerStartAgentLookDir) < this.m_minCamDotAllowed || magnitude > this.m_maxMoveDisAllowed)
                    return false;
            }
            return true;
        }

        protected virtual void OnTimerUpdate(float timeRel) => GuiManager.InteractionLayer.SetTimer(timeRel);

        protected virtual void TriggerInteractionAction()
        {
            // The end sound always plays; the trigger sound is posted only when an ID is set,
            // since 0 is the unset default.
            CheckSoundPlayer();
            m_sound.Post(SFXInteractEnd);
            if (SFXInteractTrigger != 0)
            {
                m_sound.Post(SFXInteractTrigger);
            }

            OnInteractionTriggered?.Invoke(this.m_interactionSourceAgent);
        }

        private void CheckSoundPlayer()
        {
            if (m_sound != null)
                return;
            // Created once at the component's position when first needed.
            m_sound = new CellSoundPlayer(this.transform.position);
        }

        protected virtual void SetTimerActive(bool active)
        {
            CheckSoundPlayer();
            if (active)
            {
                // Start: reset and show the bar at full alpha, then capture the agent's start
                // position and look direction.
                GuiManager.InteractionLayer.SetTimer(0f);
                GuiManager.InteractionLayer.TimerVisible = active;
                GuiManager.InteractionLayer.SetTimerAlphaMul(1f);
                this.m_triggerStartAgentWorldPos = this.m_interactionSourceAgent.Position;
                this.m_triggerStartAgentLookDir = this.m_interactionSourceAgent.FPSCamera.Forward;
            }
            else if (this.InteractionTimerRel > 0.99f)
            {
                // Completed hold: flash the bar for 0.1 and hide it after 0.2 through a coroutine.
                float flashDuration = 0.1f;
                GuiManager.InteractionLayer.TimerFlash(flashDuration);
                CoroutineHandler.Add(HideTimerRoutine(flashDuration * 2), false);
            }
            else
            {
                // Cancelled hold: hide the bar at once.
                HideTimer();
            }
            // The cancel sound plays only if a timer was running, so repeated stop calls stay
            // silent.
            if (active)
            {
                this.m_sound.Post(this.SFXInteractStart);
            }
            else if (this.m_timerIsActive)
            {
                this.m_sound.Post(this.SFXInteractCancel);
            }
            // Zeroed after the branch above reads InteractionTimerRel, because resetting first
            // would make the completion check always fail.
            this.m_interactionTimer = 0f;
            this.m_timerIsActive = active;
        }

        private IEnumerator HideTimerRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            HideTimer();
        }

        private void HideTimer()
        {
            GuiManager.InteractionLayer.SetTimer(0);
            GuiManager.InteractionLayer.TimerVisible = false;
        }
    }
}
