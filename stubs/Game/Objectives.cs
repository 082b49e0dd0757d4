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
        None
    }

    public enum eWardenTextFragment
    {
        ObjectiveItemName,
        ObjectveItemLocation
    }

    public class WardenObjectiveDataBlock : GameDataBlockBase<WardenObjectiveDataBlock>
    {
        public eWardenObjectiveType Type;
    }
}

public class iWardenObjectiveItem : Il2CppSystem.Object
{
    public iWardenObjectiveItem(IntPtr pointer) : base(pointer) { }
}

public class WardenObjectiveManager : MonoBehaviour
{
    public static WardenObjectiveManager Current = new();

    public readonly Il2CppSystem.Collections.Generic.Dictionary<LG_LayerType, WardenObjectiveDataBlock> m_activeWardenObjectives = new();

    public readonly Il2CppSystem.Collections.Generic.Dictionary<LG_LayerType, Il2CppSystem.Collections.Generic.List<iWardenObjectiveItem>> m_objectiveItemCollection = new();

    public readonly Il2CppSystem.Collections.Generic.Dictionary<LG_LayerType, Dictionary<eWardenTextFragment, string>> m_textFragmentInputs = new();

    public readonly List<iWardenObjectiveItem> m_solvedItems = new();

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
