/*
 * A Unity component that gives default behaviour for a custom interactable. Interaction is allowed
 * only while the component is active. PlayerDoInteract does nothing and returns false. Input
 * counts as a button press of InputAction on the current frame. SetActive keeps the active flag,
 * the component's enabled state and an optional owned collider in step. PlayerSetSelected tracks
 * selection and calls the overridable OnSelectedChange hook when selection flips or the shared
 * prompt needs re-showing.
 */
using Agents;
using GameData;
using Gear;
using Player;
using UnityEngine;

namespace Fendavex.RundownExperiment.Interactions
{
    public class CustomInteract_Base : MonoBehaviour, ICustomInteractable
    {
        /// <summary>
        /// Optional collider that SetActive switches together with the component; a null value is
        /// skipped.
        /// </summary>
        public Collider m_colliderToOwn;
        public System.Action OnPickedUp;

        private bool m_isActive = true;

        /// <summary>
        /// Passes the native object pointer straight to the MonoBehaviour base constructor.
        /// </summary>
        public CustomInteract_Base(System.IntPtr value) : base(value) { }

        public virtual InputAction InputAction { get => InputAction.Interact; }

        public virtual bool ManualTriggeringOnly { get => false; }

        public virtual bool AllowTriggerWithCarryItem { get; set; }

        public virtual void SetupFromItem(Item item) { }

        public virtual bool OnlyActiveWhenLookingStraightAt { get; set; }

        public virtual void SetActive(bool active)
        {
            m_isActive = active;
            enabled = active;
            if (m_colliderToOwn != null)
                m_colliderToOwn.enabled = active;
        }

        public bool IsActive => m_isActive;

        public virtual bool PlayerCanInteract(PlayerAgent source) => m_isActive;

        public virtual bool RequireCollisionCheck() => false;

        public virtual string CanInteractDebugInformation() => "no info, override CanInteractDebugInformation in interaction component.";

        public virtual bool PlayerDoInteract(PlayerAgent source) => false;

        public bool IsSelected { get; private set; }

        public virtual void PlayerSetSelected(bool selected, PlayerAgent agent)
        {
            // Forces the hook to run again when still selected while the shared interaction prompt
            // is hidden, so the prompt can be restored.
            bool forceUpdate = selected && !GuiManager.InteractionLayer.InteractPromptVisible;
            if (this.IsSelected != selected || forceUpdate)
                this.OnSelectedChange(selected, agent, forceUpdate);
            // Stored after the hook runs, so an override still sees the previous value through
            // IsSelected.
            this.IsSelected = selected;
        }

        /// <summary>
        /// The default only logs; subclasses override it to drive the prompt.
        /// </summary>
        protected virtual void OnSelectedChange(bool selected, PlayerAgent agent, bool forceUpdate = false) => Debug.Log("Base OnSelectedChange..");

        public virtual bool PlayerCheckInput(PlayerAgent agent) => InputMapper.GetButtonDown(InputAction, agent.InputFilter);

        public virtual void OnProximityEnter(PlayerAgent agent)
        {
        }

        public virtual void OnProximityExit(PlayerAgent agent)
        {
        }

        public virtual void LocalPickup(PlayerAgent agent) { }

        public virtual void SyncedPickup(PlayerAgent agent) { }

        public Transform Root => this.transform;
    }
}
