/*
 * Replaces three of the game's level-generation steps with versions that draw prefabs from a
 * MultiComplexResourceSetDataBlock: random prefab picking, gate building and plug building. Each
 * Harmony prefix asks MultiComplexResourceSetDataBlock.TryGet whether the given or active complex
 * resource set has a multi-complex entry. If it does, the prefix computes the result itself and
 * returns false, so the original method is skipped; otherwise it returns true and the game's own
 * code runs. BuildPlug spawns a cap or a connector and, for connected zones, injects an
 * LG_BuildGateJob whose Build is intercepted again by BuildGate. BuildGate picks a door, cap, wall
 * remover or free passage and queues lock, nav, culling and AI-link jobs through LG_Factory. Both
 * builders set m_wasProcessed flags before doing any work, so each plug pair and each gate is
 * built only once even when several jobs reach it.
 */
using GameData;
using HarmonyLib;
using LevelGeneration;
using CullingSystem;
using UnhollowerBaseLib;
using UnityEngine;

namespace MultiComplexes.Patches
{
    /// <summary>
    /// Targets only the GetRandomPrefab overload that takes a jagged prefab array and a SubComplex,
    /// so other overloads keep their original behaviour.
    /// </summary>
    [HarmonyPatch(typeof(ComplexResourceSetDataBlock), nameof(ComplexResourceSetDataBlock.GetRandomPrefab), typeof(Il2CppReferenceArray<Il2CppReferenceArray<GameObject>>), typeof(Expedition.SubComplex))]
    class ComplexResourceSetDataBlock_GetRandomPrefabPatch
    {
        /// <summary>
        /// Writes the chosen prefab into __result and returns false to skip the original method, or
        /// returns true to leave the choice to the game.
        /// </summary>
        public static bool Prefix(ComplexResourceSetDataBlock __instance, ref GameObject __result, Il2CppReferenceArray<Il2CppReferenceArray<GameObject>> resourceArray, Expedition.SubComplex subcomplex)
        {
            // Both conditions must hold: the override flag must be set and this resource set must
            // have a multi-complex entry, otherwise nothing is replaced.
            if(Plugin.OVERRIDE_BASE_GENERATION && MultiComplexResourceSetDataBlock.TryGet(__instance, out var complex))
            {
                // The SubComplex value is used twice: cast to int, it indexes the outer resource
                // array, so subcomplex value 2 selects resourceArray[2]; cast to
                // ExtendedSubComplex, it finds or creates the matching per-subcomplex entry, which
                // then picks from that inner array.
                __result = complex.GetOrAddSubComplex((ExtendedSubComplex)subcomplex).GetRandomPrefab(resourceArray[(int)subcomplex]);
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Intercepts every gate build; the dispatch is keyed on the builder's active complex resource
    /// set rather than on the job itself.
    /// </summary>
    [HarmonyPatch(typeof(LG_BuildGateJob), nameof(LG_BuildGateJob.Build))]
    public static class LG_BuildGateJob_Patch
    {
        /// <summary>
        /// This prefix checks only TryGet and not Plugin.OVERRIDE_BASE_GENERATION, so whether the
        /// gate build is replaced depends on the resource set alone.
        /// </summary>
        public static bool Prefix(LG_BuildGateJob __instance, ref bool __result)
        {
            if(MultiComplexResourceSetDataBlock.TryGet(Builder.ComplexResourceSetBlock, out var complex))
            {
                __result = BuildGate(__instance, complex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Always returns true, so the replaced Build reports success on every path, including
        /// early returns and blocked gates.
        /// </summary>
        public static bool BuildGate(LG_BuildGateJob instance, MultiComplexResourceSetDataBlock datablock)
        {
            // The gate can be reached by more than one job, for example through the plug path and
            // directly, so the flag is set before any work is done to keep the second call from
            // spawning a second door.
            if (instance.m_gate.m_wasProcessed)
                return true;
            instance.m_gate.m_wasProcessed = true;

            // Set Connections
            if (instance.m_plug)
            {
                // When the gate came from a plug, it copies the plug's source link and status; the
                // target link, the portal and the border-link flag are copied only when the plug
                // has a CoursePortal.
                instance.m_gate.m_linksFrom = instance.m_plug.m_linksFrom;
                instance.m_gate.ExpanderStatus = instance.m_plug.ExpanderStatus;
                // The portal gets a back-reference to this gate; SetupDoor later sets the portal's
                // m_door through the same object.
                if (instance.m_plug.CoursePortal != null)
                {
                    instance.m_gate.CoursePortal = instance.m_plug.CoursePortal;
                    instance.m_gate.CoursePortal.Gate = instance.m_gate;
                    instance.m_gate.m_needsBorderLinks = true;
                    instance.m_gate.m_linksTo = instance.m_plug.m_linksTo;
                }
            }
            else if (instance.m_gate.CoursePortal != null)
                instance.m_gate.CoursePortal.Gate = instance.m_gate;

            // A blocked expander gets a cap instead of a door, and the open-at-start roll is
            // skipped for it.
            if (instance.m_gate.ExpanderStatus == LG_ZoneExpanderStatus.Blocked)
            {
                SetupCappedGate(instance, datablock);
                return true;
            }

            // This must run before the switch, because the door branch reads
            // m_isTraversableFromStart to decide between a wall remover and a door.
            CalcOpenAtStart(instance, datablock);

            // Weak, Sec and Apex gates share one door path; Free gates only get flags; any other
            // type adds no AI link job.
            switch (instance.m_gate.Type)
            {
                // Whether the wall remover or a door is used, an LG_LinkAIGateJob is queued for
                // the gate in the Gate batch after this block.
                case LG_GateType.Weak:
                case LG_GateType.Sec:
                case LG_GateType.Apex:
                    {
                        //Spawn Door
                        // A weak door is replaced by its wall remover only when the gate is
                        // already open from start and the second seeded roll falls under the
                        // balance chance.
                        if (instance.m_gate.m_isTraversableFromStart && instance.m_gate.HasGateWallRemover && Builder.BuildSeedRandom.Value("LG_BuildGateJob") < RundownManager.ActiveExpeditionBalanceData.WeakDoorOpenChanceForWallRemoverUsed)
                        {
                            // Because of && short-circuiting, the seeded roll on the line above is
                            // drawn only when the gate is traversable from start and has a wall
                            // remover; in that case no door prefab is spawned.
                            instance.m_gate.EnableGateWallRemover();
                        }
                        else
                        {
                            // Prefab precedence: forced bulkhead, then forced apex, then forced
                            // security, then zone-source rules, then a plain weak gate. Forced and
                            // zone-source doors ask the datablock with ExtendedSubComplex.All,
                            // while weak doors ask with the subcomplex of the source zone.
                            GameObject doorPrefab = null;

                            if (instance.m_gate.ForceBulkheadGate)
                                doorPrefab = datablock.GetBulkheadGate(instance.m_gate.Type, ExtendedSubComplex.All);

                            else if (instance.m_gate.ForceApexGate)
                                doorPrefab = datablock.GetApexGate(instance.m_gate.Type, ExtendedSubComplex.All);

                            else if (instance.m_gate.ForceSecurityGate)
                                doorPrefab = datablock.GetSecurityGate(instance.m_gate.Type, ExtendedSubComplex.All);

                            else if (instance.m_gate.m_isZoneSource)
                            {
                                // IsLayerSource fills these by reference; their values are not
                                // used here, only the bool result.
                                LG_Layer sourceLayer = null;
                                LG_Layer targetLayer = null;
                                // A gate that is the source of a layer always gets a bulkhead
                                // door, before the target zone's settings are looked at.
                                if (instance.m_gate.IsLayerSource(ref sourceLayer, ref targetLayer))
                                {
                                    doorPrefab = datablock.GetBulkheadGate(instance.m_gate.Type, ExtendedSubComplex.All);
                                }

                                else if (instance.m_gate.m_linksTo.m_zone.Layer.m_buildData.m_layerGameData.ZonesWithBulkheadEntrance.Contains(instance.m_gate.m_linksTo.m_zone.LocalIndex))
                                {
                                    // Reached when the target zone's local index appears in its
                                    // layer's ZonesWithBulkheadEntrance list; the gate then gets a
                                    // bulkhead door instead of the zone's SecurityGateToEnter
                                    // choice.
                                    Debug.Log(Deb.LG(">>>>>>>>>> ZONE " + instance.m_gate.m_linksTo.m_zone.Alias.ToString() + " IS IN ZonesWithBulkheadEntrance!", 0));
                                    doorPrefab = datablock.GetBulkheadGate(instance.m_gate.Type, ExtendedSubComplex.All);
                                }
                                else
                                {
                                    // The zone being entered decides the door: a Sec value gives a
                                    // security gate and an Apex value gives an apex gate.
                                    switch (instance.m_gate.m_linksTo.m_zone.m_settings.m_zoneData.SecurityGateToEnter)
                                    {
                                        case eSecurityGateType.Sec:
                                            doorPrefab = datablock.GetSecurityGate(instance.m_gate.Type, ExtendedSubComplex.All);
                                            break;
                                        case eSecurityGateType.Apex:
                                            doorPrefab = datablock.GetApexGate(instance.m_gate.Type, ExtendedSubComplex.All);
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                // Non-source gates take the subcomplex of the zone they link from,
                                // so a weak door matches the area on its source side.
                                doorPrefab = datablock.GetWeakGate(instance.m_gate.Type, (ExtendedSubComplex)instance.m_gate.m_linksFrom.m_zone.m_settings.m_zoneData.SubComplex);
                            }

                            Vector3 position = instance.m_gate.transform.position;
                            Quaternion rotation;
                            // A flip recorded on the plug or on the expander turns the door to
                            // face along -forward, and m_hasBeenFlipped stores that result for
                            // ProcessDivider below.
                            if (instance.m_plugWasFlipped || instance.m_gate.ExpanderRotation == LG_ZoneExpanderRotation.Flipped)
                            {
                                rotation = Quaternion.LookRotation(instance.m_gate.transform.forward * -1f, Vector3.up);
                                instance.m_gate.m_hasBeenFlipped = true;
                            }
                            else
                            {
                                rotation = instance.m_gate.transform.rotation;
                                instance.m_gate.m_hasBeenFlipped = false;
                            }

                            // The door is parented to the gate transform, so it moves with the
                            // gate and is found later by GetComponentInChildren lookups on the
                            // gate hierarchy.
                            GameObject gateGO = GameObject.Instantiate(doorPrefab, position, rotation, instance.m_gate.transform);
                            // SetupDoor returns null when the spawned prefab has no iLG_Door_Core;
                            // the spawners and divider are still processed for the spawned object.
                            instance.m_gate.SpawnedDoor = SetupDoor(instance, datablock, gateGO);
                            instance.SetupSpawners(gateGO);
                            instance.ProcessDivider(gateGO, instance.m_gate.m_hasBeenFlipped);
                            //Debug gate to link debug
                            Debug.DrawLine(instance.m_gate.transform.position, instance.m_gate.m_linksFrom.Position, new Color(0f, 0.5f, 1f, 1f), 10000f);
                            Debug.DrawLine(instance.m_gate.transform.position, instance.m_gate.m_linksTo.Position, new Color(0f, 1f, 0.5f, 0.25f), 10000f);
                            Debug.DrawRay(gateGO.transform.position, gateGO.transform.forward * 10f, new Color(0.0f, 1f, 0.0f, 1f), 10000f);
                        }
                        //Finish Gate
                        LG_Factory.InjectJob(new LG_LinkAIGateJob(instance.m_gate), LG_Factory.BatchName.Gate);
                        break;
                    }
                case LG_GateType.BigWeak:
                    Debug.LogError("ERROR : Do we need to use this anymore?");
                    break;
                // Free gates spawn nothing: they are made open from start, their name is tagged,
                // and the flip state is stored the same way as for doors before the AI link job is
                // queued.
                case LG_GateType.Free:
                    instance.m_gate.m_isTraversableFromStart = true;
                    instance.m_gate.m_wasProcessed = true;
                    instance.m_gate.name += " freePassage!";
                    instance.m_gate.m_hasBeenFlipped = instance.m_plugWasFlipped || instance.m_gate.ExpanderRotation == LG_ZoneExpanderRotation.Flipped;
                    LG_Factory.InjectJob(new LG_LinkAIGateJob(instance.m_gate), LG_Factory.BatchName.Gate);
                    break;
            }



            return true;
        }

        /// <summary>
        /// Returns the door core found under doorGO, or null, in which case no lock, nav, culling
        /// or portal work is queued.
        /// </summary>
        public static iLG_Door_Core SetupDoor(LG_BuildGateJob instance, MultiComplexResourceSetDataBlock datablock, GameObject doorGO)
        {
            // The name suffix marks zone-source gates; the lock branch below also uses
            // m_isZoneSource.
            if (instance.m_gate.m_isZoneSource)
            {
                instance.m_gate.name += "_zoneGate";
            }

            var door = doorGO.GetComponentInChildren<iLG_Door_Core>();
            if(door != null)
            {
                door.Setup(instance.m_gate);
                // The double negation is equivalent to ForceSecurityGate || ForceApexGate ||
                // m_isZoneSource. Those doors are treated as security doors and locked by the
                // target zone's data; every other door, including a forced bulkhead that is not a
                // zone source, takes the weak-door path.
                if (!(!instance.m_gate.ForceSecurityGate && !instance.m_gate.ForceApexGate) || instance.m_gate.m_isZoneSource)
                {
                    LG_SecurityDoor securityDoor = door.TryCast<LG_SecurityDoor>();
                    // A puzzle id of 0 means the zone has no chained puzzle, so a simple lock job
                    // is queued instead of a puzzle lock.
                    uint chainedPuzzleToEnter = instance.m_gate.m_linksTo.m_zone.m_settings.m_zoneData.ChainedPuzzleToEnter;
                    if (chainedPuzzleToEnter != 0u)
                        LG_Factory.InjectJob(new LG_BuildChainedPuzzleDoorLockJob(securityDoor, chainedPuzzleToEnter), LG_Factory.BatchName.Door);
                    else
                        LG_Factory.InjectJob(new LG_SimpleDoorLockJob(securityDoor), LG_Factory.BatchName.Door);
                    // The active enemy wave data comes from the zone being entered, the same zone
                    // that supplies the lock settings.
                    if (instance.m_gate.m_linksTo.m_zone.m_settings.m_zoneData.ActiveEnemyWave.HasActiveEnemyWave)
                        securityDoor.SetupActiveEnemyWaveData(instance.m_gate.m_linksTo.m_zone.m_settings.m_zoneData.ActiveEnemyWave);
                }
                else
                {
                    // The weak door is cast from the same core that was set up above.
                    LG_WeakDoor weakDoor = door.TryCast<LG_WeakDoor>();
                    // Locks here Affect Weak doors that COULD have a lock
                    BuilderWeightedRandom builderWeightedRandom = new BuilderWeightedRandom();
                    // The list order fixes the meaning of each index: 0 no lock, 1 melee lock, 2
                    // hackable lock.
                    var input = new Il2CppSystem.Collections.Generic.List<float>();
                    input.Add(RundownManager.ActiveExpeditionBalanceData.WeakDoorChanceLockWeightNoLock);
                    input.Add(RundownManager.ActiveExpeditionBalanceData.WeakDoorChanceLockWeightMeleeLock);
                    input.Add(RundownManager.ActiveExpeditionBalanceData.WeakDoorChanceLockWeightHackableLock);
                    builderWeightedRandom.Setup(input);
                    int randomIndex = builderWeightedRandom.GetRandomIndex();
                    // Index 0 has no case, so a roll that lands on the no-lock weight leaves the
                    // door without a weak lock.
                    switch (randomIndex)
                    {
                        case 1:
                            weakDoor.SetupWeakLock(eWeakLockType.MeleeLocked);
                            break;
                        case 2:
                            weakDoor.SetupWeakLock(eWeakLockType.HackableLocked);
                            break;
                       }
                }
                // The nav, culling and portal steps below run for every door that was found,
                // whichever lock branch was taken.
                LG_Factory.InjectJob(new LG_SetNavInfoOnDoorJob(instance.m_gate, door), LG_Factory.BatchName.Nav);
                // Only doors that expose callback culler roots get culling jobs; each root becomes
                // its own job in the Cull batch.
                var cullerHolder = door.TryCast<iC_CullersWithCallbackHolder>();
                Il2CppSystem.Collections.Generic.List<iC_CullerWithCallbackOwner> list = null;
                if (cullerHolder != null && cullerHolder.TryGetCallbackCullerRoots(ref list))
                {
                    for (int j = 0; j < list.Count; j++)
                    {
                        LG_Factory.InjectJob(new C_BuildCullerWithCallback(list[j]), LG_Factory.BatchName.Cull);
                    }
                }
                // The portal's m_door is how the course portal reaches this door; without a portal
                // the gate name is tagged and an error naming the source area and geomorph is
                // logged.
                if (instance.m_gate.CoursePortal != null)
                {
                    instance.m_gate.CoursePortal.m_door = door;
                }
                else
                {
                    instance.m_gate.name += "_NO_COURSEPORTAL!";
                    Debug.LogError("gate " + instance.m_gate.name + " has no courseportal : " + instance.m_gate.m_linksFrom.name + " " + instance.m_gate.m_linksFrom.m_geomorph.name);
                }
            }
            return door;
        }

        /// <summary>
        /// Spawns a cap on a blocked gate, taking the cap from the gate's own subcomplex, and
        /// queues a C_BuildCap job for the two linked areas.
        /// </summary>
        private static void SetupCappedGate(LG_BuildGateJob instance, MultiComplexResourceSetDataBlock datablock)
        {
            // AllDestroyed selects the destroyed cap, AllDestroyedWithWall selects the
            // wall-and-destroyed cap, and every other cap style falls through to the plain wall
            // cap.
            GameObject cap = GameObject.Instantiate(
                instance.m_gate.CapStyle == eGateCapStyle.AllDestroyed ? datablock.GetGateDestroyedCap(instance.m_gate.Type, (ExtendedSubComplex)instance.m_gate.m_subComplex) :
                instance.m_gate.CapStyle == eGateCapStyle.AllDestroyedWithWall ? datablock.GetGateWallAndDestroyedCap(instance.m_gate.Type, (ExtendedSubComplex)instance.m_gate.m_subComplex) :
                datablock.GetGateWallCap(instance.m_gate.Type,(ExtendedSubComplex)instance.m_gate.m_subComplex),
                instance.m_gate.transform.position, instance.m_gate.transform.rotation,
                instance.m_gate.transform);
            // This calls the job's own SetupSpawners on the instance, so the cap's spawners are
            // built the same way as a door's.
            instance.SetupSpawners(cap);
            LG_Factory.InjectJob(new C_BuildCap(instance.m_gate, instance.m_gate.m_linksFrom, instance.m_gate.m_linksTo), LG_Factory.BatchName.Cull);
        }

        private static void SetupSpawners(LG_BuildGateJob instance, MultiComplexResourceSetDataBlock datablock, GameObject gateGO)
        {
            if (gateGO == null)
                return;
            LG_Factory.FindAndBuildSelectorsAndSpawners(gateGO, false);
            foreach (LG_MarkerProducer producer in gateGO.GetComponentsInChildren<LG_MarkerProducer>())
            {
                if (!producer.DestroyedInHiearchy)
                    LG_MarkerFactory.Register(new LG_MarkerSpawner(producer, true));
            }
            foreach (iLG_SpawnedInNodeHandler handler in gateGO.GetComponentsInChildren<iLG_SpawnedInNodeHandler>())
                handler.SpawnNode = instance.m_gate.CoursePortal.GetNodeLowestZoneID();
        }

        /// <summary>
        /// Only decides whether a non-source gate starts open; the datablock is not read here.
        /// </summary>
        private static void CalcOpenAtStart(LG_BuildGateJob instance, MultiComplexResourceSetDataBlock datablock)
        {
            // Zone-source gates keep their current m_isTraversableFromStart value and draw no
            // seeded roll.
            if (instance.m_gate.m_isZoneSource)
                return;
            // ForceOpenFromStart short-circuits the roll. Otherwise the gate opens when the seeded
            // value is below WeakDoorUnlockedChanceForOpen; with a chance of 0.25, a roll of 0.1
            // opens the gate and a roll of 0.6 does not.
            instance.m_gate.m_isTraversableFromStart = instance.m_gate.ForceOpenFromStart || Builder.BuildSeedRandom.Value("LG_BuildGateJob") < RundownManager.ActiveExpeditionBalanceData.WeakDoorUnlockedChanceForOpen;
        }
    }

    /// <summary>
    /// Replaces plug building only when the override flag is set and the active resource set has a
    /// multi-complex entry.
    /// </summary>
    [HarmonyPatch(typeof(LG_BuildPlugJob), nameof(LG_BuildPlugJob.Build))]
    public class LG_BuildPlugJob_Patch
    {
        public static bool Prefix(LG_BuildPlugJob __instance, ref bool __result)
        {
            if(Plugin.OVERRIDE_BASE_GENERATION && MultiComplexResourceSetDataBlock.TryGet(Builder.ComplexResourceSetBlock, out var complex))
            {
                __result = BuildPlug(__instance, complex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Always returns true. For a pair of plugs, only the first one processed spawns the
        /// connector; its partner is then marked processed so its own job stops at the first check.
        /// </summary>
        public static bool BuildPlug(LG_BuildPlugJob instance, MultiComplexResourceSetDataBlock datablock)
        {
            LG_Factory.DEBUG_LOG(LG_Factory.LogDetailLevel.Highest, "LG_BuildPlugJob.Build");
            // Set either by this plug's own earlier run or by its partner's run further down.
            if (instance.m_plug.m_wasProcessed)
                return true;

            // The field is spelled m_pariedWith here; it holds the plug on the other side of this
            // connection.
            if (instance.m_plug.m_pariedWith)
            {
                // When the partner is custom or a zone source, this plug returns without being
                // marked processed and spawns nothing.
                if (instance.m_plug.m_pariedWith.m_isCustom || instance.m_plug.m_pariedWith.m_isZoneSource)
                    return true;
                // A blocked partner is not claimed, so it still runs its own job and can cap
                // itself.
                if (instance.m_plug.m_pariedWith.ExpanderStatus != LG_ZoneExpanderStatus.Blocked)
                {
                    // If the partner was processed first, the connector already exists and this
                    // plug does nothing.
                    if (instance.m_plug.m_pariedWith.m_wasProcessed)
                        return true;
                    instance.m_plug.m_pariedWith.m_wasProcessed = true;
                }
            }

            // Set before any spawning, so a second job for this plug returns early at the first
            // check.
            instance.m_plug.m_wasProcessed = true;
            // A cap is used when this plug is blocked, has no partner, or its partner's source
            // area is inactive in the hierarchy; no gate or links are built on that path.
            if (instance.m_plug.ExpanderStatus == LG_ZoneExpanderStatus.Blocked || instance.m_plug.m_pariedWith == null ||
                !instance.m_plug.m_pariedWith.m_linksFrom.gameObject.activeInHierarchy)
            {
                // Caps use this plug's own subcomplex, never a transition variant.
                GameObject prefab = datablock.GetPlugCap((ExtendedSubComplex)instance.m_plug.m_subComplex);
                Vector3 position = instance.m_plug.transform.position;
                Quaternion rotation = instance.m_plug.transform.rotation;
                LG_Factory.FindAndBuildSelectorsAndSpawners(SpawnPlug(instance.m_plug, prefab, position, rotation, string.Empty), false);
                instance.ProcessDivider(instance.m_plug, prefab,false );
                return true;
            }
            // Starts as this plug's own subcomplex and is replaced by a transition value only when
            // the two sides differ and fall into different groups.
            ExtendedSubComplex plugDoubleDrop = (ExtendedSubComplex)instance.m_plug.m_subComplex;
            // Groups: DigSite, Refinery, Storage and Gardens form one group, DataCenter and Lab
            // another, and Floodways a third. For example, a Refinery plug paired with a Lab plug
            // gets PlugTransition_MiningTech. Pairs inside one group, such as DigSite with
            // Storage, and subcomplexes not listed keep the plug's own value.
            if (instance.m_plug.m_subComplex != instance.m_plug.m_pariedWith.m_subComplex)
            {
                // Gets DoubleDrops
                // Technicall these should be at the end of the chain, but i cant traverse back in the chain to set the other doubledrops
                // All technical debts need to be paid in the end. Danger it too high for wrongly destroyed plugs
                switch (instance.m_plug.m_subComplex)
                {
                    case Expedition.SubComplex.DigSite:
                    case Expedition.SubComplex.Refinery:
                    case Expedition.SubComplex.Storage:
                    case Expedition.SubComplex.Gardens:
                        switch (instance.m_plug.m_pariedWith.m_subComplex)
                        {
                            case Expedition.SubComplex.DataCenter:
                            case Expedition.SubComplex.Lab:
                                plugDoubleDrop = ExtendedSubComplex.PlugTransition_MiningTech;
                                break;
                            case Expedition.SubComplex.Floodways:
                                plugDoubleDrop = ExtendedSubComplex.PlugTransition_MiningService;
                                break;
                        }
                        break;
                    case Expedition.SubComplex.DataCenter:
                    case Expedition.SubComplex.Lab:
                        switch (instance.m_plug.m_pariedWith.m_subComplex)
                        {
                            case Expedition.SubComplex.DigSite:
                            case Expedition.SubComplex.Refinery:
                            case Expedition.SubComplex.Storage:
                            case Expedition.SubComplex.Gardens:
                                plugDoubleDrop = ExtendedSubComplex.PlugTransition_TechMining;
                                break;
                            case Expedition.SubComplex.Floodways:
                                plugDoubleDrop = ExtendedSubComplex.PlugTransition_TechService;
                                break;
                        }
                        break;
                    case Expedition.SubComplex.Floodways:
                        switch (instance.m_plug.m_pariedWith.m_subComplex)
                        {
                            case Expedition.SubComplex.DataCenter:
                            case Expedition.SubComplex.Lab:
                                plugDoubleDrop = ExtendedSubComplex.PlugTransition_ServiceTech;
                                break;
                            case Expedition.SubComplex.DigSite:
                            case Expedition.SubComplex.Refinery:
                            case Expedition.SubComplex.Storage:
                            case Expedition.SubComplex.Gardens:
                                plugDoubleDrop = ExtendedSubComplex.PlugTransition_ServiceMining;
                                break;
                        }
                        break;
                }
            }
            // These defaults are replaced by the partner's transform only when a drop connector
            // has to be spawned from the other side.
            var instancePosition = instance.m_plug.transform.position;
            var instanceRotation = instance.m_plug.transform.rotation;
            // Positive when this plug sits above its partner; the sign chooses the spawn side and
            // the absolute value chooses the connector type.
            float heightDif = instance.m_plug.transform.position.y - instance.m_plug.m_pariedWith.transform.position.y;
            float absHeightDif = Mathf.Abs(heightDif);

            GameObject plugPrefab;
            GameObject spawnedPlug;
            bool plugIsFlipped = false;
            // Differences up to 1 use a straight connector. Larger ones use a drop: a single drop
            // up to AltitudeOffset * 1.2, and a double drop above that. With an AltitudeOffset of
            // 6 the limit is 7.2, so a 6 m step gets a single drop and a 12 m step gets a double
            // drop.
            if (absHeightDif > 1f)
            {
                string append;
                // The chosen label is appended to the spawned object's name, together with the
                // measured difference.
                if (absHeightDif > Builder.ComplexResourceSetBlock.LevelGenConfig.AltitudeOffset * 1.2f) // 6m each for weird safty factor
                {
                    plugPrefab = datablock.GetPlugDoubleDrop(instance.m_plug.m_isZoneSource, plugDoubleDrop);
                    append = "XXX_Spawn_as_12m_HEIGHT_DIF_" + absHeightDif;
                }
                else
                {
                    plugPrefab = datablock.GetPlugSingleDrop(instance.m_plug.m_isZoneSource, plugDoubleDrop);
                    append = "XXX_Spawn_as_6m_HEIGHT_DIF_" + absHeightDif;
                }
                
                // Drop prefabs only go down, so when this plug is lower the connector is placed at
                // the partner's position and rotation. plugIsFlipped is passed to the divider and
                // to the gate job so the door is turned to match.
                if (heightDif < 0) // Flip it then, because we only have down boylies
                {
                    instancePosition = instance.m_plug.m_pariedWith.transform.position;
                    instanceRotation = instance.m_plug.m_pariedWith.transform.rotation;
                    append += "_RotFlip";
                    plugIsFlipped = true;
                }
                spawnedPlug = SpawnPlug(instance.m_plug, plugPrefab, instancePosition, instanceRotation, append);
            }
            else
            {
                // Straight connectors are always placed at this plug's own transform.
                plugPrefab = datablock.GetPlugStraight(instance.m_plug.m_isZoneSource, plugDoubleDrop);
                spawnedPlug = SpawnPlug(instance.m_plug, plugPrefab, instancePosition, instanceRotation, string.Empty);
            }

            // Reached only for connected plugs with a partner; capped plugs returned earlier.
            LG_Gate gate = instance.m_plug.GetGate();
            if (instance.m_plug.m_isZoneSource)
            {
                gate.m_isZoneSource = true;
                // The zone whose m_sourceExpander is this plug gets the gate as its m_sourceGate,
                // checked on the target side first and then on the source side; if neither
                // matches, an error is logged.
                if (instance.m_plug.m_linksTo.m_zone.m_sourceExpander == instance.m_plug)
                    instance.m_plug.m_linksTo.m_zone.m_sourceGate = gate;
                else if (instance.m_plug.m_linksFrom.m_zone.m_sourceExpander == instance.m_plug)
                    instance.m_plug.m_linksFrom.m_zone.m_sourceGate = gate;
                else
                    Debug.LogError("ERROR : SourceExpander " + instance.m_plug.name + " failed to find its Zone!");
            }

            //Gate Links
            gate.m_needsBorderLinks = true;
            // The gate is registered on both linked areas, and the Contains checks keep it from
            // being added twice when a plug is built again.
            gate.m_linksFrom = instance.m_plug.m_linksFrom;
            if (!instance.m_plug.m_linksFrom.m_gates.Contains(gate))
                instance.m_plug.m_linksFrom.m_gates.Add(gate);
            if (!instance.m_plug.m_linksTo.m_gates.Contains(gate))
                instance.m_plug.m_linksTo.m_gates.Add(gate);

            // These debug lines are drawn only for connected zones, with a long duration.
            if (instance.m_plug.ExpanderStatus == LG_ZoneExpanderStatus.ConnectedZone)
            {
                Debug.DrawLine(instance.m_plug.transform.position, instance.m_plug.m_linksFrom.Position, new Color(1f, 0.5f, 0f, 1f), 10000f);
                Debug.DrawLine(instance.m_plug.transform.position, instance.m_plug.m_linksTo.Position, new Color(0.5f, 1f, 0f, 0.25f), 10000f);
            }

            // With a spawned connector, the gate under the plug is aligned and gets its own build
            // job. Otherwise only an AI link job is queued, in the batch after Gate.
            if (spawnedPlug != null)
            {
                // This must run before the gate job can work: it copies the plug's links onto the
                // gate, and the queued LG_BuildGateJob later reads them in BuildGate.
                BuildGateFromPlugDoorAlign(instance.m_plug, plugIsFlipped);
                LG_Factory.FindAndBuildSelectorsAndSpawners(spawnedPlug, false);
                instance.ProcessDivider(instance.m_plug, plugPrefab, plugIsFlipped );
                LG_Factory.InjectJob(new C_PlugCrossingCuller(instance.m_plug), LG_Factory.BatchName.Plug);
            }
            else
                LG_Factory.InjectJob(new LG_LinkAIGateJob(gate), LG_Factory.BatchName.Gate + 1);
            
            return true;
        }

        /// <summary>
        /// Instantiates unparented and then reparents with worldPositionStays, so the connector
        /// keeps its world position and rotation under the plug.
        /// </summary>
        public static GameObject SpawnPlug(LG_Plug plug, GameObject prefab, Vector3 spawnPos, Quaternion spawnRot, string goNameAdd)
        {
            GameObject spawnedPlug = GameObject.Instantiate(prefab, spawnPos, spawnRot);
            // Parenting under the plug is what lets BuildGateFromPlugDoorAlign find an LG_Gate
            // inside the spawned connector through the plug's children.
            spawnedPlug.transform.SetParent(plug.transform, true);
            spawnedPlug.name += goNameAdd;
            return spawnedPlug;
        }

        /// <summary>
        /// Gives the gate found under the plug the plug's links and flags, then queues its build in
        /// the PlugToGate batch with the plug and its flip state.
        /// </summary>
        public static void BuildGateFromPlugDoorAlign(LG_Plug plug, bool plugIsFlipped)
        {
            // Only connected-zone plugs get a gate job; other statuses return without touching the
            // gate.
            if (plug.ExpanderStatus != LG_ZoneExpanderStatus.ConnectedZone)
                return;
            // GetComponentInChildren returns the first gate found under the plug, and nothing is
            // done if there is none.
            LG_Gate gate = plug.GetComponentInChildren<LG_Gate>();
            if (gate == null)
                return;

            // These values must be on the gate before its build job runs, because BuildGate reads
            // m_isZoneSource and both links when it chooses and locks the door.
            gate.m_isZoneSource = plug.m_isZoneSource;
            gate.m_isPartOfBacktracking = plug.m_isPartOfBacktracking;
            gate.m_linksFrom = plug.m_linksFrom;
            gate.m_linksTo = plug.m_linksTo;
            gate.m_needsBorderLinks = true;

            // The job carries the plug and plugIsFlipped, which BuildGate reads as m_plug and
            // m_plugWasFlipped to copy the connections and choose the door rotation.
            LG_Factory.InjectJob(new LG_BuildGateJob(gate, plug, plugIsFlipped), LG_Factory.BatchName.PlugToGate);
        }
    }
}
