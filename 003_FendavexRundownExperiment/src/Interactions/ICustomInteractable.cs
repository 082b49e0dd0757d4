/*
 * Members a player-facing interactable supplies: interaction checks and the action, a selection
 * toggle, an input check and a root transform.
 */
using Player;
using UnityEngine;

namespace Fendavex.RundownExperiment.Interactions
{
    public interface ICustomInteractable
    {
        bool PlayerCanInteract(PlayerAgent source);
        bool PlayerDoInteract(PlayerAgent source);
        void PlayerSetSelected(bool sel, PlayerAgent agent);
        bool PlayerCheckInput(PlayerAgent agent);
        Transform Root { get; }
    }
}
