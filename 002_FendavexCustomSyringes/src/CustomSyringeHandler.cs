using GameData;
using Player;
using System.Collections.Generic;
using UnityEngine;

namespace Fendavex.CustomSyringes;

public static class CustomSyringeHandler
{
    /// <summary>
    /// Advanced once per MoveNext call, so each value maps to one coroutine step.
    /// </summary>
    private enum SyringeState
    {
        NONE,
        SETUP,
        INJECT,
        CLEANUP
    }
    /// <summary>
    /// Tracks one running apply coroutine, matched by its native pointer.
    /// </summary>
    private class SyringeWrapper
    {
        private SyringeFirstPerson._ApplySyringe_d__18 enumerator;
        private CustomSyringe? syringe;
        private SyringeState state;

        public SyringeWrapper(SyringeFirstPerson._ApplySyringe_d__18 enumerator)
        {
            this.enumerator = enumerator;
            // Syringe stays null for unregistered items, so the original code runs untouched.
            customSyringes.TryGetValue(enumerator.__4__this.ItemDataBlock.persistentID, out syringe);
            state = SyringeState.NONE;
        }

        public bool Equals(SyringeWrapper other) => enumerator.Pointer == other.enumerator.Pointer;
        public bool Equals(SyringeFirstPerson._ApplySyringe_d__18 other) => enumerator.Pointer == other.Pointer;
        public bool OnMoveNext(ref bool result)
        {
            // The first call moves NONE to SETUP; a wrapper not kept in the list restarts here
            // every call.
            state++;
            SyringeFirstPerson syringeItem = enumerator.__4__this;
            // don't do anything if the syringe isn't ours
            if (syringe != null)
            {
                // add ourselves to a list and let the original setup run
                if (state == SyringeState.SETUP)
                {
                    // Kept in the list so the next MoveNext finds this wrapper and its state
                    // instead of building a new one.
                    syringes.Add(this);
                    return true;
                }
                else if (state == SyringeState.INJECT)
                {
                    syringeItem.Owner.FPItemHolder.ItemHiddenTrigger = true;
                    syringe.OnInject(syringeItem);
                    // Yielding this pause with result true keeps the coroutine alive for the
                    // cleanup step.
                    enumerator.__2__current = new WaitForSeconds(0.7f);
                    result = true;
                    // False skips the original MoveNext, so the game's own injection never runs.
                    return false;
                }
                else if (state == SyringeState.CLEANUP)
                {
                    // remove ourselves from the list
                    for (int i = 0; i < syringes.Count; i++)
                    {
                        var item = syringes[i];
                        if (item.Equals(this))
                        {
                            syringes.RemoveAt(i);
                            break;
                        }
                    }
                    // Cleanup step ends the coroutine with result false and clears the used
                    // consumable slot.
                    syringeItem.FPItemHolder?.SetItemAnimWeightOverrides(false, 0f);
                    PlayerBackpackManager.ClearLocalSlot(InventorySlot.Consumable, true, true);
                    syringeItem.m_applyTriggered = false;
                    result = false;
                    return false;
                }
            }
            // True lets the original MoveNext run, for unregistered items and the setup step.
            return true;
        }
    }

    private static List<SyringeWrapper> syringes = new();
    private static Dictionary<uint, CustomSyringe> customSyringes = new();

    /// <summary>
    /// Registers an entry for a syringe item ID to use another syringe implementation.
    /// </summary>
    /// <param name="itemID">ID of an item</param>
    /// <param name="syringe">Syringe implementation</param>
    public static void RegisterSyringe(uint itemID, CustomSyringe syringe)
    {
        // The first registration for an ID wins; later ones are ignored with a warning.
        if (customSyringes.TryGetValue(itemID, out _))
        {
            CustomSyringePlugin.LogWarning($"A syringe with persistent ID '{itemID}' already exists.");
            return;
        }
        CustomSyringePlugin.LogInfo($"Registered custom syringe with persistentID '{itemID}'.");
        customSyringes.Add(itemID, syringe);
    }

    internal static void ClearSyringeList() => syringes.Clear();

    /// <summary>
    /// Handles invokation of custom syringe code. This should be called first in the `MoveNext` method for <see cref="SyringeFirstPerson._ApplySyringe_d__18"/>
    /// </summary>
    /// <param name="instance">The current syringe instance.</param>
    /// <param name="result">Final value to return for `MoveNext` method. When true, `__current` must be not null.</param>
    /// <returns>Should the Harmony patch invoke original code.</returns>
    internal static bool InvokeMoveNextOnApplySyringe(SyringeFirstPerson._ApplySyringe_d__18 instance, ref bool result)
    {
        SyringeWrapper? wrapper = null;

        // checking if there is a reference, because multiple syringe object will be present if there are more than one syringe in HQ's storage
        for (int i = 0; i < syringes.Count; i++)
        {
            var item = syringes[i];
            if (item.Equals(instance))
            {
                wrapper = item;
                break;
            }
        }
        // A new wrapper starts at NONE, so a fresh coroutine begins at SETUP.
        wrapper ??= new(instance);
        return wrapper.OnMoveNext(ref result);
    }
}
