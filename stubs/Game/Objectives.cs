// Stand-in for the game's warden objectives (global namespace, GameData): the objective data per layer, the
// registered objective items, their text fragments and the items solved.
using System;
using System.Collections.Generic;
using GameData;
using LevelGeneration;
using UnityEngine;

namespace GameData
{
    public enum eWardenObjectiveType
    {
        None,
        Reactor_Startup,
        Reactor_Shutdown,
        SurvivalWave
    }

    /// <summary>
    /// Two builds of the game name the item's name and location fragments two ways; each pair shares its value.
    /// </summary>
    public enum eWardenTextFragment
    {
        ObjectiveItemName,
        ObjectveItemLocation,
        ExtraObjective,
        ExtractItemsCollected,
        ExtractTerminalsSolvedCount,
        TerminalsRequiredToSolve,
        SecondaryCount,
        SecondaryList,
        S02X00_Gather,
        UnityPlayerDestinationName,
        ItemName = ObjectiveItemName,
        ItemLocation = ObjectveItemLocation
    }

    public enum eRetrieveExitWaveTrigger
    {
        None,
        OnObjectiveSolved
    }

    public enum eWardenObjectiveEventTrigger
    {
        None
    }

    public enum eWardenObjectiveEventType
    {
        None
    }

    public class WardenObjectiveEventData
    {
        public eWardenObjectiveEventType Type;

        public eWardenObjectiveEventTrigger Trigger;
    }

    public class GenericEnemyWaveData
    {
    }

    public class WardenObjectiveDataBlock : GameDataBlockBase<WardenObjectiveDataBlock>
    {
        public eWardenObjectiveType Type;
        public uint ChainedPuzzleToActive;
        public bool StopAllWavesBeforeGotoWin;
        public eRetrieveExitWaveTrigger WaveOnGotoWinTrigger;
        public List<GenericEnemyWaveData> WavesOnGotoWin = new();
        public List<WardenObjectiveEventData> EventsOnGotoWin = new();
    }
}

/// <summary>
/// An item of a warden objective (a terminal, a reactor): its name and whether it is solved.
/// </summary>
public class iWardenObjectiveItem : MonoBehaviour
{
    public bool ObjectiveItemSolved;

    public virtual string PublicName => name;

    public virtual void ActivateWardenObjectiveItem() { }

    public virtual void DeactivateWardenObjectiveItem() { }
}

public enum eWardenObjectiveStatus
{
    WardenObjectiveStart,
    WardenObjectiveDiscovered,
    WardenObjectiveItemSolved,
    AllWardenObjectiveItemsSolved,
    WardenObjectiveSolved,
    RetrievalWavesDone,
    StartedNotSolved = WardenObjectiveStart
}

public enum eWardenSubObjectiveStatus
{
    Active,
    GoTo,
    GoToZone,
    FindLocationInfo,
    SolveItemHelp,
    RetrievalSavingToBank,
    RetrievalCloseDoor,
    RetrievalItemScanned,
    RetrievalOpenSilo,
    RetrievalItemScanSecondary,
    CentralProcessingUnit,
    ReactivateBulkheads,
    GoUploadData
}

public enum eWardenObjectiveInteractionType
{
    ActivateProximitySensor,
    ChangeSubObjective,
    FinishWardenObjectiveGoTo,
    PlaceItem,
    StartExtract
}

public struct pWardenObjectiveState
{
    public eWardenObjectiveStatus main_status;
    public eWardenObjectiveStatus second_status;
    public eWardenObjectiveStatus third_status;
    public eWardenSubObjectiveStatus main_subObj;
    public eWardenSubObjectiveStatus second_subObj;
    public eWardenSubObjectiveStatus third_subObj;
    public bool forceUpdate;
    public LG_LayerType forceUpdateFromLayer;
}

public struct pWardenObjectiveInteraction
{
    public eWardenObjectiveInteractionType type;
    public LG_LayerType inLayer;
    public eWardenSubObjectiveStatus newSubObj;
    public bool forceUpdate;
    public byte itemIndexPlusOne;
}

public class WinConditionItem
{
    public readonly List<iWardenObjectiveItem> m_requiredScanItems = new();

    public void AddRequiredScanItems(iWardenObjectiveItem[] items) => m_requiredScanItems.AddRange(items);
}

/// <summary>
/// The warden objectives of the level. The game's own objective rules (which interaction moves which status) are
/// not in the stand-in: interactions are recorded, and the checks the game polls answer from the state held.
/// </summary>
public class WardenObjectiveManager : MonoBehaviour
{
    public static WardenObjectiveManager Current = new();

    public static pWardenObjectiveState CurrentState;

    public static int m_localLayer;

    public static readonly Dictionary<LG_LayerType, float> m_lastSubObjectiveUpdateTime = new();

    public static WinConditionItem m_elevatorExitWinConditionItem;

    public static WinConditionItem m_customGeoExitWinConditionItem;

    public readonly List<pWardenObjectiveInteraction> m_interactions = new();

    public readonly Dictionary<LG_LayerType, iWardenObjectiveItem> m_wardenObjectiveItem = new();

    public CellSoundPlayer m_sound = new();

    public bool m_winConditionActive;

    public void AttemptInteract(pWardenObjectiveInteraction interaction) => m_interactions.Add(interaction);

    public static bool CheckExpeditionFailed() => false;

    public static bool CheckWardenObjectiveCompleted(LG_LayerType layer) => false;

    public void CheckWardenObjectiveStatus(bool isRecall, LG_LayerType layer, pWardenObjectiveState newState, eWardenObjectiveStatus oldStatus, eWardenObjectiveStatus newStatus, int oldIndex, int newIndex, eWardenSubObjectiveStatus oldSub, eWardenSubObjectiveStatus newSub) { }

    public static void OnStateChange(pWardenObjectiveState oldState, pWardenObjectiveState newState, bool isRecall) => CurrentState = newState;

    public static void OnLevelCleanup() { }

    public static void UpdateObjectiveItemCollectionTextFragment(LG_LayerType layer) { }

    public void SetObjectiveVisibility(LG_LayerType layer, eWardenObjectiveStatus status) { }

    public void UpdateObjectiveGUI(LG_LayerType layer, pWardenObjectiveState state, bool isRecall, bool playSound) { }

    public void ActivateWinCondition() => m_winConditionActive = true;

    public void TriggerGotoWinWaveInCorrectCourseNode(LG_LayerType layer) { }

    public static iWardenObjectiveItem[] GetObjectiveItemCollection(LG_LayerType layer) => Current.m_objectiveItemCollection.TryGetValue(layer, out var items) ? items.ToArray() : new iWardenObjectiveItem[0];

    public static void StopAllWardenObjectiveEnemyWaves() => Mastermind.Mastermind.Current.m_events.Clear();

    public static void StopAlarms() { }

    public static bool HasValidWaveSettings(List<GenericEnemyWaveData> waves) => waves != null && waves.Count > 0;

    public static void CheckAndExecuteEventsOnTrigger(List<WardenObjectiveEventData> events, eWardenObjectiveEventTrigger trigger, bool ignoreTrigger) { }

    /// <summary>
    /// True when the layer is in the status with either of the two sub-objectives.
    /// </summary>
    public static bool CompareToCurrentState(LG_LayerType layer, eWardenObjectiveStatus status, eWardenSubObjectiveStatus sub1, eWardenSubObjectiveStatus sub2)
    {
        var (current, sub) = layer switch
        {
            LG_LayerType.SecondaryLayer => (CurrentState.second_status, CurrentState.second_subObj),
            LG_LayerType.ThirdLayer => (CurrentState.third_status, CurrentState.third_subObj),
            _ => (CurrentState.main_status, CurrentState.main_subObj)
        };
        return current == status && (sub == sub1 || sub == sub2);
    }

    public readonly Il2CppSystem.Collections.Generic.Dictionary<LG_LayerType, WardenObjectiveDataBlock> m_activeWardenObjectives = new();

    public readonly Il2CppSystem.Collections.Generic.Dictionary<LG_LayerType, Il2CppSystem.Collections.Generic.List<iWardenObjectiveItem>> m_objectiveItemCollection = new();

    public readonly Il2CppSystem.Collections.Generic.Dictionary<LG_LayerType, Dictionary<eWardenTextFragment, string>> m_textFragmentInputs = new();

    public readonly List<iWardenObjectiveItem> m_solvedItems = new();

    /// <summary>
    /// Each layer of the level has its item list and text fragments from the start.
    /// </summary>
    public WardenObjectiveManager()
    {
        foreach (var layer in new[] { LG_LayerType.MainLayer, LG_LayerType.SecondaryLayer, LG_LayerType.ThirdLayer })
        {
            m_objectiveItemCollection[layer] = new();
            m_textFragmentInputs[layer] = new();
        }
    }

    public static WardenObjectiveDataBlock ActiveWardenObjective(LG_LayerType layer) => Current.m_activeWardenObjectives.TryGetValue(layer, out var data) ? data : null;

    public static bool TryGetWardenObjectiveDataForLayer(LG_LayerType layer, out WardenObjectiveDataBlock data) => Current.m_activeWardenObjectives.TryGetValue(layer, out data);

    public static void RegisterObjectiveItemForCollection(LG_LayerType layer, iWardenObjectiveItem item)
    {
        if (!Current.m_objectiveItemCollection.TryGetValue(layer, out var items))
        {
            Current.m_objectiveItemCollection[layer] = items = new();
        }
        items.Add(item);
    }

    public static void SetObjectiveTextFragment(LG_LayerType layer, eWardenTextFragment fragment, string text)
    {
        if (!Current.m_textFragmentInputs.TryGetValue(layer, out var fragments))
        {
            Current.m_textFragmentInputs[layer] = fragments = new();
        }
        fragments[fragment] = text;
    }

    public static void OnLocalPlayerSolvedObjectiveItem(LG_LayerType layer, iWardenObjectiveItem item) => Current.m_solvedItems.Add(item);
}

public static class Deb
{
    public static string LG(string message, float time = 0f) => $"LG [{time}] {message}";
}
