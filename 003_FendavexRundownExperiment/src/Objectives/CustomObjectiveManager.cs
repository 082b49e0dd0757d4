/*
 * Keeps, for each layer, a list of custom objective items that lines up index for index with
 * WardenObjectiveManager's own item collection; at any index, one side holds the item and the
 * other holds null. Registering a custom item adds it here and adds a null to the game's list,
 * while registering with fromWardenObjectiveManager set adds only a null here. The completion
 * check, the objective item text and item activation on state changes all walk both lists by index
 * and use whichever entry is not null. The class also holds force-fail and force-success flags
 * that only the master can set and that OnLevelCleanup clears. Finding or solving an objective
 * item is turned into a warden objective interaction.
 */
using Fendavex.RundownExperiment.Utilities;
using GameData;
using LevelGeneration;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fendavex.RundownExperiment.Objectives
{
    public class CustomObjectiveManager
    {
        /// <summary>
        /// Both lists of a layer must keep the same length and order, because every reader here
        /// indexes them with one shared index.
        /// </summary>
        private static Dictionary<LG_LayerType, List<ICustomObjectiveItem>> m_objectiveItemCollection = new Dictionary<LG_LayerType, List<ICustomObjectiveItem>>();

        /// <summary>
        /// Set only when SNet.IsMaster is true.
        /// </summary>
        private static bool m_forceFail;
        private static bool m_forceSuccess;

        public static void ForceExpeditionFail()
        {
            if (SNetwork.SNet.IsMaster)
            {
                m_forceFail = true;
            }
        }

        public static void ForceExpeditionSuccess()
        {
            if (SNetwork.SNet.IsMaster)
            {
                m_forceSuccess = true;
            }
        }

        /// <summary>
        /// The first check after ForceExpeditionFail returns true, and later checks return false
        /// until the flag is set again.
        /// </summary>
        public static bool CheckExpeditionFailed()
        {
            if (m_forceFail)
            {
                // Prepare for potential doubled failures
                m_forceFail = false;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Empties the item lists and both flags, so nothing carries over into the next level.
        /// </summary>
        public static void OnLevelCleanup()
        {
            m_objectiveItemCollection.Clear();
            m_forceSuccess = false;
            m_forceFail = false;
        }

        /// <summary>
        /// Returns true only for a TerminalPuzzle layer whose items are all solved. A
        /// RetrievalWavesDone status, missing objective data or a RealisticReactor objective all
        /// give false.
        /// </summary>
        public static bool CheckWardenObjectiveCompleted(LG_LayerType layer)
        {
            // The main status is the default, so MainLayer and any layer other than Secondary or
            // Third read main_status.
            eWardenObjectiveStatus wardenObjectiveStatus = WardenObjectiveManager.CurrentState.main_status;
            switch (layer)
            {
                case LG_LayerType.SecondaryLayer:
                    wardenObjectiveStatus = WardenObjectiveManager.CurrentState.second_status;
                    break;
                case LG_LayerType.ThirdLayer:
                    wardenObjectiveStatus = WardenObjectiveManager.CurrentState.third_status;
                    break;
            }

            GameData.WardenObjectiveDataBlock wardenObjectiveData;
            if (wardenObjectiveStatus != eWardenObjectiveStatus.RetrievalWavesDone && WardenObjectiveManager.TryGetWardenObjectiveDataForLayer(layer, out wardenObjectiveData))
            {
                switch ((eCustomObjectiveType)wardenObjectiveData.Type)
                {
                    case eCustomObjectiveType.RealisticReactor:
                        break;

                    case eCustomObjectiveType.TerminalPuzzle:
                        // This needs at least one registration on this layer, because the
                        // dictionary indexer throws for a missing key. The game list is read at
                        // the same indices, so it must be at least as long.
                        List<ICustomObjectiveItem> customObjectiveItemCollection = m_objectiveItemCollection[layer];
                        Il2CppSystem.Collections.Generic.List<iWardenObjectiveItem> objectiveItemCollection =
                            WardenObjectiveManager.Current.m_objectiveItemCollection[layer];
                        for (int i = 0; i < customObjectiveItemCollection.Count; i++)
                        {
                            ICustomObjectiveItem item = customObjectiveItemCollection[i];
                            // Each slot checks the custom item if there is one, and otherwise the
                            // game item. A slot that is null in both lists counts as solved.
                            if ((item != null && !item.ObjectiveItemSolved) ||
                                (item == null && objectiveItemCollection[i] != null && !objectiveItemCollection[i].ObjectiveItemSolved))
                            {
                                return false;
                            }
                        }
                        // An empty custom list also reaches this line, so a layer with no items
                        // counts as completed.
                        return true;
                }

            }

            return false;
        }

        /// <summary>
        /// Only a RealisticReactor objective reacts. While its layer is at WardenObjectiveStart it
        /// asks the manager to activate the proximity sensor; a TerminalPuzzle solve does nothing
        /// here.
        /// </summary>
        public static void OnLocalPlayerSolvedObjectiveItem(LG_LayerType layer, ICustomObjectiveItem item = null)
        {
            UnityEngine.Debug.Log($"CustomObjectiveManager.OnLocalPlayerSolvedObjectiveItem layer: {layer} CurrentState: {WardenObjectiveManager.CurrentState} ObjectiveType: {WardenObjectiveManager.Current.m_activeWardenObjectives[layer].Type}");
            eWardenObjectiveStatus wardenObjectiveStatus = WardenObjectiveManager.CurrentState.main_status;
            switch (layer)
            {
                case LG_LayerType.SecondaryLayer:
                    wardenObjectiveStatus = WardenObjectiveManager.CurrentState.second_status;
                    break;
                case LG_LayerType.ThirdLayer:
                    wardenObjectiveStatus = WardenObjectiveManager.CurrentState.third_status;
                    break;
            }


            // The layer's active objective type is cast to the custom enum, so these cases match
            // objective types the game's own enum does not name.
            eCustomObjectiveType objectiveType = (eCustomObjectiveType)WardenObjectiveManager.Current.m_activeWardenObjectives[layer].Type;
            switch (objectiveType)
            {
                case eCustomObjectiveType.RealisticReactor:
                    if (wardenObjectiveStatus == eWardenObjectiveStatus.WardenObjectiveStart)
                    {
                        var interaction = new pWardenObjectiveInteraction()
                        {
                            inLayer = layer,
                            type = eWardenObjectiveInteractionType.ActivateProximitySensor,
                        };
                        WardenObjectiveManager.Current.AttemptInteract(interaction);
                    }
                    break;
                case eCustomObjectiveType.TerminalPuzzle:
                    break;
            }
        }

        /// <summary>
        /// Creates the layer's list on first use, then appends to it. Appending is what keeps a
        /// custom item's index equal to its null placeholder's index in the game list.
        /// </summary>
        public static void RegisterObjectiveItemForCollection(LG_LayerType layer, ICustomObjectiveItem item, bool fromWardenObjectiveManager = false)
        {
            if (!m_objectiveItemCollection.ContainsKey(layer)) m_objectiveItemCollection.Add(layer, new List<ICustomObjectiveItem>());

            // A game-side registration adds only a null here, so the game item and this
            // placeholder share an index.
            if (fromWardenObjectiveManager)
            {
                // Simply add a null space, so we can act like we are cool :3
                m_objectiveItemCollection[layer].Add(null);
            }
            else
            {
                UnityEngine.Debug.Log($"CustomObjectiveManager.RegisterObjectiveItemForCollection {m_objectiveItemCollection[layer].Count} item: {item.PublicName}");

                // Refers to the same game list that receives the null below, so its Count already
                // includes that null when the sum is tested.
                var wardenItemCol = WardenObjectiveManager.Current.m_objectiveItemCollection[layer];

                m_objectiveItemCollection[layer].Add(item);
                WardenObjectiveManager.Current.m_objectiveItemCollection[layer].Add(null);

                WardenObjectiveManager.UpdateObjectiveItemCollectionTextFragment(layer);
                // Both lists have gained an entry here, so a sum of 2 means this item is the layer's
                // first objective item (the game list holds only its null placeholder).
                if (wardenItemCol.Count + m_objectiveItemCollection[layer].Count == 2)
                {
                    WardenObjectiveManager.SetObjectiveTextFragment(layer, eWardenTextFragment.ExtraObjective, item.PublicName);
                }
            }
        }

        /// <summary>
        /// Creates any missing list on either side, then walks the game list by index and takes
        /// each name and solved flag from the game entry, or else from the custom entry. It writes
        /// the solved count and the joined name list into the SecondaryCount and SecondaryList
        /// fragments.
        /// </summary>
        public static void UpdateObjectiveItemCollectionTextFragment(LG_LayerType layer)
        {
            if (!WardenObjectiveManager.Current.m_objectiveItemCollection.ContainsKey(layer))
            {
                WardenObjectiveManager.Current.m_objectiveItemCollection.Add(layer, new Il2CppSystem.Collections.Generic.List<iWardenObjectiveItem>());
            }

            if (!m_objectiveItemCollection.ContainsKey(layer))
            {
                m_objectiveItemCollection.Add(layer, new List<ICustomObjectiveItem>());
            }

            Il2CppSystem.Collections.Generic.List<iWardenObjectiveItem> col = WardenObjectiveManager.Current.m_objectiveItemCollection[layer];
            List<string> names = new List<string>();

            List<ICustomObjectiveItem> customCol = m_objectiveItemCollection[layer];

            int itemsSolved = 0;

            // This loop runs over the game list's length and reads the custom list at the same
            // index, so the custom list must be at least as long.
            for (int i = 0; i < WardenObjectiveManager.Current.m_objectiveItemCollection[layer].Count; i++)
            {
                string name = null;
                bool solved = false;

                // A slot with no item on either side adds no name and is not counted.
                if (col[i] != null)
                {
                    name = col[i].PublicName;
                    solved = col[i].ObjectiveItemSolved;
                }
                else if (customCol[i] != null)
                {
                    name = customCol[i].PublicName;
                    solved = customCol[i].ObjectiveItemSolved;
                }

                if (name != null)
                {
                    // Solved names are wrapped in <s> rich-text tags so that they show struck
                    // through.
                    if (solved)
                    {
                        ++itemsSolved;
                        names.Add($"<s>{name}</s>");
                    }
                    else
                    {
                        names.Add(name);
                    }
                }
            }


            // We switch to using commas if we have more than 2 ObjectiveItems
            string nameText = "";
            // One name is shown as "A", two as "A and B", and three as "A, B, and C".
            bool commas = names.Count > 2;
            for (int i = 0; i < names.Count; i++)
            {
                if (i > 0)
                {
                    if (commas) nameText += ", ";
                    else nameText += " ";

                    // We put 'and' before the last item!
                    if (i + 1 >= names.Count) nameText += "and ";
                }
                nameText += names[i];
            }

            // WardenObjective_SecondaryCount
            WardenObjectiveManager.SetObjectiveTextFragment(layer, eWardenTextFragment.SecondaryCount, itemsSolved.ToString());
            // WardenObjective_SecondaryList
            WardenObjectiveManager.SetObjectiveTextFragment(layer, eWardenTextFragment.SecondaryList, nameText);
        }

        /// <summary>
        /// Handles one layer's state change in three steps: status-specific effects when the status
        /// changed or on recall, then switching the active objective item, and then refreshing the
        /// objective GUI.
        /// </summary>
        public static void CheckWardenObjectiveStatus(WardenObjectiveManager instance, bool isRecall, LG_LayerType layer, pWardenObjectiveState newState, eWardenObjectiveStatus oldStatus, eWardenObjectiveStatus newStatus, int oldIndex, int newIndex, eWardenSubObjectiveStatus oldSub, eWardenSubObjectiveStatus newSub)
        {
            instance.SetObjectiveVisibility(layer, newStatus);
            GameData.WardenObjectiveDataBlock wardenObjectiveData;
            // Status effects run only on a recall or a real status change, and only when objective
            // data exists for the layer.
            if ((isRecall || oldStatus != newStatus) && WardenObjectiveManager.TryGetWardenObjectiveDataForLayer(layer, out wardenObjectiveData))
            {
                switch (newStatus)
                {
                    case eWardenObjectiveStatus.WardenObjectiveDiscovered:
                        UnityEngine.Debug.Log("OBJECTIVE DISCOVERED!");
                        break;
                    case eWardenObjectiveStatus.WardenObjectiveStart:
                        UnityEngine.Debug.Log("OBJECTIVE STARTED / ENTERED!");
                        WardenObjectiveManager.Current.m_sound.Post(AK.EVENTS.STINGER_SUBOBJECTIVE_COMPLETE);
                        instance.UpdateObjectiveGUI(layer, newState, false, true);
                        break;
                    // A SurvivalWave objective solved on the main layer activates the win
                    // condition. A SurvivalWave solve on any layer plays the objective stinger
                    // instead of the sub-objective one.
                    case eWardenObjectiveStatus.WardenObjectiveSolved:
                        bool setSubObjStinger = true;
                        if (wardenObjectiveData.Type == eWardenObjectiveType.SurvivalWave)
                        {
                            if (layer == LG_LayerType.MainLayer)
                            {
                                instance.ActivateWinCondition();
                            }
                            WardenObjectiveManager.Current.m_sound.Post(AK.EVENTS.STINGER_OBJECTIVE_COMPLETE);
                            setSubObjStinger = false;
                        }
                        if (setSubObjStinger)
                        {
                            WardenObjectiveManager.Current.m_sound.Post(AK.EVENTS.STINGER_SUBOBJECTIVE_COMPLETE);
                        }
                        break;
                    // Deactivates the layer's item and activates the win condition on the main
                    // layer. A non-main layer with a SurvivalWave objective instead adds its items
                    // to the exit scans.
                    case eWardenObjectiveStatus.RetrievalWavesDone:
                        if (instance.m_wardenObjectiveItem.ContainsKey(layer))
                        {
                            var wardenObjectiveItem = instance.m_wardenObjectiveItem[layer];
                            if (wardenObjectiveItem != null) wardenObjectiveItem.DeactivateWardenObjectiveItem();
                        }
                        if (layer == LG_LayerType.MainLayer)
                        {
                            instance.ActivateWinCondition();
                        }
                        else
                        {
                            // The game collection's entries are passed to the exit scans, so the
                            // null placeholders for custom items are passed along with them.
                            if (WardenObjectiveManager.Current.m_activeWardenObjectives[layer].Type == eWardenObjectiveType.SurvivalWave)
                            {
                                iWardenObjectiveItem[] items = WardenObjectiveManager.GetObjectiveItemCollection(layer);
                                UnityEngine.Debug.Log($"WardenObjectiveManager, register required items from layer {layer} to exit scan, reqItems: {items}");

                                if (WardenObjectiveManager.m_elevatorExitWinConditionItem != null) WardenObjectiveManager.m_elevatorExitWinConditionItem.AddRequiredScanItems(items);
                                if (WardenObjectiveManager.m_customGeoExitWinConditionItem != null) WardenObjectiveManager.m_customGeoExitWinConditionItem.AddRequiredScanItems(items);
                            }
                        }
                        WardenObjectiveManager.Current.m_sound.Post(AK.EVENTS.STINGER_OBJECTIVE_COMPLETE);
                        if (wardenObjectiveData.StopAllWavesBeforeGotoWin)
                        {
                            WardenObjectiveManager.StopAllWardenObjectiveEnemyWaves();
                            ElevatorShaftLanding.StopAmbientAlarm();
                        }
                        // A recall still plays the stinger and stops waves above, but skips the
                        // go-to-win waves, the events and the master's interaction below.
                        if (!isRecall)
                        {
                            UnityEngine.Debug.Log("WardenObjectiveManager.OnStateChange, GoToWinCondition, WaveOnGotoWinTrigger: " + wardenObjectiveData.WaveOnGotoWinTrigger.ToString());
                            if (wardenObjectiveData.WaveOnGotoWinTrigger == eRetrieveExitWaveTrigger.OnObjectiveSolved && WardenObjectiveManager.HasValidWaveSettings(wardenObjectiveData.WavesOnGotoWin))
                            {
                                instance.TriggerGotoWinWaveInCorrectCourseNode(layer);
                            }
                            WardenObjectiveManager.CheckAndExecuteEventsOnTrigger(wardenObjectiveData.EventsOnGotoWin, eWardenObjectiveEventTrigger.None, true);

                            // Only the master sends the FinishWardenObjectiveGoTo interaction that
                            // moves the sub-objective to RetrievalSavingToBank.
                            if (SNetwork.SNet.IsMaster)
                            {
                                var interaction = new pWardenObjectiveInteraction()
                                {
                                    inLayer = layer,
                                    type = eWardenObjectiveInteractionType.FinishWardenObjectiveGoTo,
                                    newSubObj = eWardenSubObjectiveStatus.RetrievalSavingToBank
                                };
                                WardenObjectiveManager.Current.AttemptInteract(interaction);
                            }
                        }
                        break;
                }
            }

            // handle the objective item status changed
            bool otherItemActivated = (newIndex > 0 && oldIndex != newIndex);
            if (otherItemActivated)
            {
                int itemIndex = newIndex - 1;
                if (instance.m_objectiveItemCollection[layer].Count > itemIndex)
                {
                    // Every slot is deactivated first, then only the chosen slot is activated,
                    // each time using the game entry if it is present and otherwise the custom
                    // entry at the same index.
                    for (int i = 0; i < instance.m_objectiveItemCollection[layer].Count; i++)
                    {
                        if (instance.m_objectiveItemCollection[layer][i] != null) instance.m_objectiveItemCollection[layer][i].DeactivateWardenObjectiveItem();
                        else
                        {
                            var item = m_objectiveItemCollection[layer][i];
                            if(item != null) item.DeactivateWardenObjectiveItem();
                        }
                    }
                    if (instance.m_objectiveItemCollection[layer][itemIndex] != null) instance.m_objectiveItemCollection[layer][itemIndex].ActivateWardenObjectiveItem();
                    else m_objectiveItemCollection[layer][itemIndex]?.ActivateWardenObjectiveItem();
                }
                else
                {
                    UnityEngine.Debug.LogError("WardenObjectiveManager.OnStateChange, layer: " + layer.ToString() + " item Index is OUTSIDE the range of m_objectiveItemCollection! count: " + instance.m_objectiveItemCollection[layer].Count.ToString() + " itemIndex: " + itemIndex.ToString());
                }
            }

            // handle the subObjective status changed
            bool forceCurrentLayerUpdate = newState.forceUpdate && WardenObjectiveManager.m_localLayer == (int)newState.forceUpdateFromLayer;
            // Records the time of the GUI refresh for this layer before redrawing it.
            if (oldSub != newSub || forceCurrentLayerUpdate || otherItemActivated || isRecall)
            {
                WardenObjectiveManager.m_lastSubObjectiveUpdateTime[layer] = Clock.Time;
                instance.UpdateObjectiveGUI(layer, newState, false, true);
            }
        }

        /// <summary>
        /// Turns a local find of a custom item into a FinishWardenObjectiveGoTo interaction, but
        /// only while one of the three WardenObjectiveStart state checks below matches.
        /// </summary>
        public static void OnLocalPlayerFoundObjectiveItem(LG_LayerType layer, ICustomObjectiveItem item)
        {
            UnityEngine.Debug.Log($"CustomObjectiveManager.OnLocalPlayerFoundObjectiveItem CurrentState: {WardenObjectiveManager.CurrentState}");

            bool onExitTime = WardenObjectiveManager.CompareToCurrentState(layer, eWardenObjectiveStatus.WardenObjectiveStart, eWardenSubObjectiveStatus.GoTo, eWardenSubObjectiveStatus.RetrievalCloseDoor)
            || WardenObjectiveManager.CompareToCurrentState(layer, eWardenObjectiveStatus.WardenObjectiveStart, eWardenSubObjectiveStatus.CentralProcessingUnit, eWardenSubObjectiveStatus.RetrievalItemScanned);
            bool onExitTime2 = WardenObjectiveManager.CompareToCurrentState(layer, eWardenObjectiveStatus.WardenObjectiveStart, eWardenSubObjectiveStatus.ReactivateBulkheads, eWardenSubObjectiveStatus.GoUploadData);
            bool onRecallTime = WardenObjectiveManager.CompareToCurrentState(layer, eWardenObjectiveStatus.WardenObjectiveStart, eWardenSubObjectiveStatus.RetrievalOpenSilo, eWardenSubObjectiveStatus.RetrievalItemScanSecondary);
            // If no listed state matches, the find is ignored; OnProximityEnter has already set
            // its flag by then, so the same item will not report again.
            if (!onExitTime && !onExitTime2 && !onRecallTime) return;

            // An item missing from the layer's list gives -1, which becomes 0 below. The byte cast
            // limits the usable index to 254.
            int itemIndex = m_objectiveItemCollection[layer].IndexOf(item);
            int itemIndexPlusOne = itemIndex + 1;
            UnityEngine.Debug.Log($"OnLocalPlayerFoundObjectiveItem attempting interact, itemIndexPlusOne: {itemIndexPlusOne}");

            var interaction = new pWardenObjectiveInteraction
            {
                type = eWardenObjectiveInteractionType.FinishWardenObjectiveGoTo,
                inLayer = layer,
                newSubObj = eWardenSubObjectiveStatus.ReactivateBulkheads,
                itemIndexPlusOne = (byte)itemIndexPlusOne,
            };

            // The interaction moves the sub-objective to ReactivateBulkheads and carries the found
            // item's index plus one.
            WardenObjectiveManager.Current.AttemptInteract(interaction);
        }
    }
}
