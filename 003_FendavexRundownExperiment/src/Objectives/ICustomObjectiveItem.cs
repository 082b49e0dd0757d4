using LevelGeneration;
using Player;
using UnityEngine;

namespace Fendavex.RundownExperiment.Objectives
{
    /// <summary>
    /// The byte to be sent through over net
    /// </summary>
    public enum eCustomObjectiveType : byte
    {
        /// <summary>
        /// Custom Warde Objective B2
        /// </summary>
        TerminalPuzzle = 100,

        /// <summary>
        /// Realistic Reactor
        /// </summary>
        RealisticReactor
    }

    /// <summary>
    /// A wrapper interface to make maps much more easier for the setting of an objective item.
    /// </summary>
    public interface ICustomObjectiveItem
    {
        void ActivateWardenObjectiveItem();

        /// <summary>
        /// Deactivates All objectivery interactions
        /// </summary>
        void DeactivateWardenObjectiveItem();

        /// <summary>
        /// The node that this item is placed in.
        /// </summary>
        AIGraph.AIG_CourseNode SpawnNode { get; }

        /// <summary>
        /// The text published to the user in the alerts as a "note"
        /// </summary>
        string PublicName { get; }

        /// <summary>
        /// The root transform of the gameObject that this is attached to
        /// </summary>
        Transform transform { get; }

        /// <summary>
        /// Has this objective been solved.
        /// </summary>
        bool ObjectiveItemSolved { get; }

        /// <summary>
        /// ePickupItemStatus
        /// </summary>
        ePickupItemStatus PickupItemStatus { get; }

        /// <summary>
        /// Which player is holding this item?
        /// </summary>
        PlayerAgent PickedUpByPlayer { get; }
    }
}
