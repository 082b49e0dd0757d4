// Stand-in for the game's doors, generators and reactors (LevelGeneration): a door and its sync, which changes
// the door's status on an interaction and reports the change through OnStateChange; power generators with their
// state and cluster; the warden objective reactor's parts.
using System.Collections.Generic;
using AIGraph;
using Agents;
using ChainedPuzzles;
using GameData;
using SNetwork;
using UnityEngine;

namespace SNetwork
{
    /// <summary>
    /// A replicated state of the game's own objects.
    /// </summary>
    public class SNet_StateReplicator<S, I> where S : struct where I : struct
    {
        public S State;
    }
}

namespace LevelGeneration
{
    public enum eDoorStatus
    {
        Closed,
        Open,
        Closed_LockedWithChainedPuzzle,
        Closed_LockedWithoutKeyWithDisplay,
        Unlocked,
        Open_ScanInProgress,
        Destroyed
    }

    public enum eDoorInteractionType
    {
        Open,
        ActivateChainedPuzzle,
        Unlock,
        Close,
        OpenImmediate,
        WeakDetonate
    }

    /// <summary>
    /// Two builds of the game spell the security door types two ways: Security and WeakSecurity, SecurityDoor and
    /// CheckpointDoor. Each pair shares its values.
    /// </summary>
    public enum eLG_DoorType
    {
        Weak,
        Security,
        WeakSecurity,
        SecurityDoor = Security,
        CheckpointDoor = WeakSecurity
    }

    public struct pDoorState
    {
        public eDoorStatus status;
    }

    public class iLG_Door_Locks
    {
        public ChainedPuzzleInstance ChainedPuzzleToSolve;
    }

    public class LG_Door_Sync : MonoBehaviour
    {
        public iLG_Door_Core m_core;

        private pDoorState m_state;

        public pDoorState GetCurrentSyncState() => m_state;

        public void AttemptDoorInteraction(eDoorInteractionType interaction, float openDuration = 0f, float delay = 0f, Vector3 position = default, Agent source = null)
        {
            // In this stub the new status takes effect at once on the calling side, with nothing
            // sent to other peers. openDuration, delay, position and source are ignored, and Open,
            // OpenImmediate and WeakDetonate differ only in the status they set.
            var newState = m_state;
            switch (interaction)
            {
                case eDoorInteractionType.Open:
                case eDoorInteractionType.OpenImmediate:
                case eDoorInteractionType.WeakDetonate:
                    newState.status = interaction == eDoorInteractionType.WeakDetonate ? eDoorStatus.Destroyed : eDoorStatus.Open;
                    break;
                case eDoorInteractionType.Close:
                    newState.status = eDoorStatus.Closed;
                    break;
                case eDoorInteractionType.Unlock:
                    newState.status = eDoorStatus.Unlocked;
                    break;
                case eDoorInteractionType.ActivateChainedPuzzle:
                    newState.status = eDoorStatus.Open_ScanInProgress;
                    break;
            }
            var oldState = m_state;
            m_state = newState;
            if (m_core != null)
            {
                m_core.LastStatus = newState.status;
            }
            OnStateChange(oldState, newState, false);
        }

        /// <summary>
        /// Empty in this stub, so a change can only be seen through m_state and m_core.LastStatus,
        /// both written before this call.
        /// </summary>
        public void OnStateChange(pDoorState oldState, pDoorState newState, bool isDropinState) { }
    }

    public class iLG_Door_Core : MonoBehaviour
    {
        public LG_Gate m_gate;

        public eLG_DoorType DoorType;

        public eDoorStatus LastStatus;

        public LG_Door_Sync m_sync;

        public iTerminalItem m_terminalItem;

        public iLG_Door_Locks m_locks;

        public LG_Gate Gate => m_gate;

        public void Setup(LG_Gate gate)
        {
            m_gate = gate;
            // An already assigned sync is reused. Setup has to run before
            // AttemptOpenCloseInteraction, which reads m_sync.
            m_sync ??= gameObject.AddComponent<LG_Door_Sync>();
            m_sync.m_core = this;
        }
    }

    public class LG_SecurityDoor : iLG_Door_Core
    {
        public ActiveEnemyWaveData m_activeEnemyWaveData;

        public ExpeditionZoneData LinkedToZoneData = new();

        public LG_LayerType LinksToLayerType;

        public LG_SecurityDoor() => DoorType = eLG_DoorType.Security;

        public void SetupActiveEnemyWaveData(ActiveEnemyWaveData data) => m_activeEnemyWaveData = data;
    }

    public class LG_WeakDoor : iLG_Door_Core
    {
        public eWeakLockType m_lockType;

        public void SetupWeakLock(eWeakLockType lockType) => m_lockType = lockType;

        /// <summary>
        /// The toggle reads only LastStatus, so any status other than Open, such as Destroyed or
        /// Unlocked, leads to an Open interaction.
        /// </summary>
        public void AttemptOpenCloseInteraction() => m_sync.AttemptDoorInteraction(LastStatus == eDoorStatus.Open ? eDoorInteractionType.Close : eDoorInteractionType.Open);
    }

    public enum ePowerGeneratorStatus
    {
        UnPowered,
        Powered
    }

    public struct pPowerGeneratorState
    {
        public ePowerGeneratorStatus status;
    }

    public struct pPowerGeneratorInteraction { }

    public class LG_PowerGenerator_Core : MonoBehaviour
    {
        public bool m_isWardenObjective;

        public int m_serialNumber;

        public SNet_StateReplicator<pPowerGeneratorState, pPowerGeneratorInteraction> m_stateReplicator = new();

        /// <summary>
        /// A cell inserted (or taken) changes the generator's state, which the game reports.
        /// </summary>
        public void SetPowered(bool powered, bool isDropinState = false)
        {
            var oldState = m_stateReplicator.State;
            m_stateReplicator.State.status = powered ? ePowerGeneratorStatus.Powered : ePowerGeneratorStatus.UnPowered;
            OnStateChange(oldState, m_stateReplicator.State, isDropinState);
        }

        public void OnStateChange(pPowerGeneratorState oldState, pPowerGeneratorState newState, bool isDropinState) { }
    }

    public class LG_PowerGeneratorCluster : MonoBehaviour
    {
        public UnhollowerBaseLib.Il2CppReferenceArray<LG_PowerGenerator_Core> m_generators = new LG_PowerGenerator_Core[0];
    }

    public class LG_WardenObjective_Reactor : MonoBehaviour
    {
        public AIG_CourseNode SpawnNode;
        public CellSoundPlayer m_sound = new();
        public bool m_alarmCountdownPlayed;
        public int m_serialNumber;
        public string m_itemKey;
        public Component m_terminalItemComp;
        public iTerminalItem m_terminalItem;
        public GameObject m_terminalPrefab;
        public Transform m_terminalAlign;
        public LG_ComputerTerminal m_terminal;

        public void SpawnedOnFloor() { }
    }
}
