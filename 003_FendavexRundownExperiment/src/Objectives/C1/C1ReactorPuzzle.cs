/*
 * Runs a multi-round reactor objective on a level reactor and keeps it in step across players
 * through a state replicator. Setup registers the puzzle and waits for the level build to finish.
 * OnBuildDone then either disables the puzzle or, when the layer's active objective is the custom
 * reactor type, calls SetupAsObjective, which loads JSON settings, builds the rounds, spawns the
 * reactor terminal and registers the objective item. Player actions go through AttemptInteract,
 * which proposes a new pC1ReactorState only when the current status allows it; OnStateChange
 * applies accepted states by moving RoundIndex and driving the current round. Update ticks the
 * current round each frame once setup is done, and the Get*Terminal methods pick zones and
 * terminals for rounds from the per-zone ZoneInfo records.
 */
using AK;
using LevelGeneration;
using SNetwork;
using Fendavex.CustomTerminalPuzzles;
using Fendavex.RundownExperiment.IL2CPP;
using Fendavex.RundownExperiment.Networking;
using Fendavex.RundownExperiment.Objectives.C1.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnhollowerBaseLib.Attributes;
using UnhollowerRuntimeLib;
using UnityEngine;
using Player;
using UnityEngine.UI;
using TMPro;
using Agents;
using AIGraph;
using GameData;
using Fendavex.RundownExperiment.Objectives.C1;
using CustomLevelProgression;
using CustomLevelProgression.Networking;
using ChainedPuzzles;
using System.IO;
using MTFO.Managers;
using Fendavex.RundownExperiment.Utilities;
using Fendavex.RundownExperiment.Utils;

using Data = Fendavex.RundownExperiment.Objectives.C1.Config;
using Fendavex.RundownExperiment.Objectives.C1.Config;

namespace Fendavex.RundownExperiment.Objectives.C1
{
    using GameInfo = Fendavex.RundownExperiment.Utilities.GameInfo;

    /// <summary>
    /// Implements the state-replicator provider interface so that SetupAsObjective can build
    /// m_stateReplicator with this component as its owner and return it from GetStateReplicator.
    /// </summary>
    public class C1ReactorPuzzle : Il2CppBehaviour, INET_StateReplicatorProvider<pC1ReactorState, pC1ReactorInteraction>
    {
        /// <summary>
        /// Adapts the puzzle to ICustomObjectiveItem so the custom objective manager can track it.
        /// It reads its node and transform from the connected reactor and reports itself as placed
        /// in the level with no carrier. Its solved flag follows m_isSolved, which only
        /// OnStateChange sets, on reaching Solved.
        /// </summary>
        private class ObjectiveItem : ICustomObjectiveItem
        {
            private C1ReactorPuzzle puzzle;

            public ObjectiveItem(C1ReactorPuzzle puzzle)
            {
                this.puzzle = puzzle;
            }

            public AIG_CourseNode SpawnNode => puzzle.ConnectedReactor.SpawnNode;

            public string PublicName => "C1 Reactor Puzzle";

            public Transform transform => puzzle.ConnectedReactor.transform;

            public bool ObjectiveItemSolved => puzzle.Solved;

            public ePickupItemStatus PickupItemStatus => ePickupItemStatus.PlacedInLevel;

            public PlayerAgent PickedUpByPlayer => null;

            /// <summary>
            /// The activation hooks do nothing; progress is reported through the found and solved
            /// calls in AttemptInteract, SetupAsObjective and OnStateChange instead.
            /// </summary>
            public void ActivateWardenObjectiveItem() { }
            public void DeactivateWardenObjectiveItem() { }
        }
        /// <summary>
        /// Records, for one configured valid zone, which of the three terminal roles have been
        /// placed there and whether its security door has been changed. The three validity
        /// properties use these flags to decide whether the zone may take another role.
        /// </summary>
        private class ZoneInfo
        {
            public bool SpawnedCodeTerminal { get; set; }
            public bool SpawnedManagementTerminal { get; set; }
            public bool SpawnedUploadTerminal { get; set; }
            /// <summary>
            /// A zone may take a code terminal only if it has none yet and an enabled spawn entry,
            /// whose persistent ID equals Data.ValidTerminalSpawns, lists a set that has a code
            /// terminal and whose management and upload flags equal what the zone already holds.
            /// The entry must therefore match the zone's set after adding this terminal. A zone
            /// holding only a management terminal needs a code-plus-management entry, and a
            /// code-plus-management entry alone does not let an empty zone take its first code
            /// terminal.
            /// </summary>
            public bool ValidCodeTerminalSpawn
            {
                get
                {
                    if (SpawnedCodeTerminal) return false;
                    foreach (var terminalSpawn in Reactor.Settings.TerminalSpawns)
                    {
                        if (terminalSpawn.internalEnabled && terminalSpawn.persistentID == Data.ValidTerminalSpawns)
                        {
                            foreach (var spawn in terminalSpawn.ValidSpawns)
                            {
                                if (spawn.HasCodeTerminal && spawn.HasManagementTerminal == SpawnedManagementTerminal && spawn.HasUploadTerminal == SpawnedUploadTerminal)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                }
            }
            /// <summary>
            /// Same test as ValidCodeTerminalSpawn, with management as the new role and the code
            /// and upload flags compared against what the zone already holds.
            /// </summary>
            public bool ValidManagementTerminalSpawn
            {
                get
                {
                    if (SpawnedManagementTerminal) return false;
                    foreach (var terminalSpawn in Reactor.Settings.TerminalSpawns)
                    {
                        if (terminalSpawn.internalEnabled && terminalSpawn.persistentID == Data.ValidTerminalSpawns)
                        {
                            foreach (var spawn in terminalSpawn.ValidSpawns)
                            {
                                if (spawn.HasManagementTerminal && spawn.HasCodeTerminal == SpawnedCodeTerminal && spawn.HasUploadTerminal == SpawnedUploadTerminal)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                }
            }
            /// <summary>
            /// Same test again for the upload role, comparing the zone's current code and
            /// management flags.
            /// </summary>
            public bool ValidUploadTerminalSpawn
            {
                get
                {
                    if (SpawnedUploadTerminal) return false;
                    foreach (var terminalSpawn in Reactor.Settings.TerminalSpawns)
                    {
                        if (terminalSpawn.internalEnabled && terminalSpawn.persistentID == Data.ValidTerminalSpawns)
                        {
                            foreach (var spawn in terminalSpawn.ValidSpawns)
                            {
                                if (spawn.HasUploadTerminal && spawn.HasCodeTerminal == SpawnedCodeTerminal && spawn.HasManagementTerminal == SpawnedManagementTerminal)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                }
            }
            /// <summary>
            /// Shared by every TerminalInfo made for this zone. Once a door event from one terminal
            /// has tried to open or unlock the zone's door, later events from any terminal in the
            /// zone are ignored.
            /// </summary>
            public bool ModifiedDoor { get; set; }

            public C1ReactorPuzzleValidZone Data { get; set; }
            public C1ReactorPuzzle Reactor { get; set; }
            public eLocalZoneIndex ZoneIndex => Data.ZoneIndex;
            public LG_LayerType Layer => Data.Layer;

            public ZoneInfo(C1ReactorPuzzle reactor, C1ReactorPuzzleValidZone data)
            {
                Data = data;
                Reactor = reactor;
            }

            /// <summary>
            /// Each call wraps the given terminal with this same ZoneInfo, so all terminals picked
            /// in one zone share the door flag and door settings.
            /// </summary>
            public ITerminalInfo GetInfo(ExtendedTerminal terminal)
            {
                return new TerminalInfo(terminal, this);
            }


            /// <summary>
            /// Pairs a picked terminal with its zone so round phases can fire the door action
            /// configured for that zone.
            /// </summary>
            private class TerminalInfo : ITerminalInfo
            {
                private ZoneInfo info;
                private ExtendedTerminal terminal;

                public TerminalInfo(ExtendedTerminal terminal, ZoneInfo info)
                {
                    this.info = info;
                    this.terminal = terminal;
                }

                public ExtendedTerminal Terminal => terminal;
                public C1ReactorPuzzleDoorSettings DoorSettings => info.Data.DoorSettings;

                /// <summary>
                /// Acts only while the zone's door is untouched. Open and Unlock look up the zone's
                /// security door by layer and local index and apply the action; any other state
                /// only logs. ModifiedDoor is set after an Open or Unlock attempt even when no door
                /// was found, so a zone gets at most one such attempt. A state that only logs
                /// leaves the flag clear for later phases.
                /// </summary>
                private void TriggerDoorEvent(eC1ReactorPuzzleDoorState doorState, string debugName)
                {
                    if (!info.ModifiedDoor)
                    {
                        switch (doorState)
                        {
                            default:
                                Debug.Log($"[{debugName}] No state change specified...");
                                break;
                            case eC1ReactorPuzzleDoorState.Open:
                            case eC1ReactorPuzzleDoorState.Unlock:
                                {
                                    Debug.Log($"[{debugName}] Attempting to modify door in zone {info.ZoneIndex} in layer {info.Layer}");
                                    var door = GameInfo.GetSecurityDoor(info.Layer, info.ZoneIndex);
                                    if (door != null)
                                    {
                                        Debug.Log($"[{debugName}] Modifying door");
                                        switch (doorState)
                                        {
                                            case eC1ReactorPuzzleDoorState.Open:
                                                Debug.Log($"[{debugName}] Opening door");
                                                door.m_sync.AttemptDoorInteraction(eDoorInteractionType.Open, default, default, default, null);
                                                break;
                                            case eC1ReactorPuzzleDoorState.Unlock:
                                                Debug.Log($"[{debugName}] Unlocking door");
                                                GameInfo.UnlockSecurityDoor(door);
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        Debug.Log($"[{debugName}] Bro door null...");
                                    }
                                    info.ModifiedDoor = true;
                                    break;
                                }
                        }
                    }
                }

                /// <summary>
                /// Each phase hook passes the zone's configured door state for that phase, plus a
                /// log label, to TriggerDoorEvent.
                /// </summary>
                public void OnRoundStart()
                {
                    TriggerDoorEvent(DoorSettings.OnRoundStart, "ROUND START");
                }

                public void OnTerminalSetup()
                {
                    TriggerDoorEvent(DoorSettings.OnTerminalSetup, "TERMINAL SETUP");
                }

                public void OnVerificationStart()
                {
                    TriggerDoorEvent(DoorSettings.OnVerificationStart, "ROUND VERIFICATION");
                }
            }
        }

        /// <summary>
        /// Holds every puzzle that went through Setup until OnDestroy removes it.
        /// </summary>
        public static List<C1ReactorPuzzle> puzzles = new List<C1ReactorPuzzle>();
        /// <summary>
        /// Takes the native object pointer and passes it to the base behaviour.
        /// </summary>
        public C1ReactorPuzzle(IntPtr value) : base(value) { }
        public LG_WardenObjective_Reactor ConnectedReactor { get; set; }
        public ExtendedTerminal ReactorTerminal { get; set; }
        public List<C1ReactorRound> Rounds { get; set; }
        /// <summary>
        /// Holds -1 while no round is active: before startup, after solving and after failing.
        /// </summary>
        public int RoundIndex { get; set; }
        /// <summary>
        /// Returns null for any index outside Rounds, so both -1 and Rounds.Count give no round
        /// rather than throwing.
        /// </summary>
        public C1ReactorRound CurrentRound => (Rounds != null && RoundIndex >= 0 && RoundIndex < Rounds.Count) ? Rounds[RoundIndex] : null;
        public int TotalRounds => Rounds?.Count ?? 0;

        /// <summary>
        /// Preparing, WarmingUp and InVerification all read false whenever there is no current
        /// round.
        /// </summary>
        public bool Preparing => CurrentRound?.Preparing ?? false;

        public bool WarmingUp => CurrentRound?.WarmingUp ?? false;

        public bool InVerification => CurrentRound?.Verification ?? false;

        public C1ReactorPuzzleSettings Settings { get; set; }

        /// <summary>
        /// Status and Temperature read the replicated state, so they show whatever state the
        /// replicator last holds, not a local copy.
        /// </summary>
        public eC1ReactorStatus Status => m_stateReplicator.State.status;

        public float Temperature => m_stateReplicator.State.temperature;
        public bool Solved => m_isSolved;

        GameObject INET_StateReplicatorProvider.gameObject => this.gameObject;
        public INET_StateReplicator GetStateReplicator() => m_stateReplicator;

        private bool m_isSetup;
        private bool m_isSolved;
        internal IRandom Random => m_random;

        /// <summary>
        /// The zone the reactor must spawn in for the puzzle to run. OnBuildDone compares it with
        /// the reactor's spawn zone, so it has to be assigned before the level build finishes.
        /// </summary>
        public eLocalZoneIndex ValidZone { get; set; }

        private NET_StateReplicator<pC1ReactorState, pC1ReactorInteraction> m_stateReplicator;
        private ReactorStartupCommand m_reactorStartupCommand;
        private ChainedPuzzleInstance m_chainedPuzzle;
        private ObjectiveItem m_objectiveItem;
        private C1ReactorRandom m_random;
        /// <summary>
        /// Holds one entry per configured valid zone, in config order; the Get*Terminal methods
        /// pick from it and mark roles as spawned.
        /// </summary>
        private List<ZoneInfo> zoneInfos;

        /// <summary>
        /// Stored so that OnDestroy can unsubscribe the same delegate instance from
        /// LG_Factory.OnFactoryBuildDone.
        /// </summary>
        private Il2CppSystem.Action m_onBuildDone;

        /// <summary>
        /// Removes this puzzle from the static list, the factory's build-done event and the
        /// replicator registry, so destroyed puzzles stay out of all three.
        /// </summary>
        private void OnDestroy()
        {
            puzzles.Remove(this);
            LG_Factory.OnFactoryBuildDone -= m_onBuildDone;
            if (m_stateReplicator != null)
            {
                NET_Replicator.RemoveReplicator(m_stateReplicator);
            }
        }

        /// <summary>
        /// The callback is stored in m_onBuildDone as it is subscribed, so OnDestroy can remove
        /// that same instance later.
        /// </summary>
        public void Setup(LG_WardenObjective_Reactor reactor)
        {
            ConnectedReactor = reactor;
            puzzles.Add(this);
            LG_Factory.OnFactoryBuildDone += m_onBuildDone = (Il2CppSystem.Action)new Action(OnBuildDone);
        }

        /// <summary>
        /// A puzzle whose ValidZone differs from the reactor's spawn zone disables itself, which
        /// stops Unity from calling Update on it. In the matching zone it becomes the objective
        /// only when the layer's active objective type is the custom RealisticReactor cast to the
        /// game enum. Otherwise it stays enabled, but m_isSetup stays false, so Update does
        /// nothing.
        /// </summary>
        public void OnBuildDone()
        {
            if(this.ValidZone != ConnectedReactor.SpawnNode.m_zone.LocalIndex)
            {
                enabled = false;
            } else
            {
                Log.Warn($"Reactor puzzle spawned in " + ValidZone.ToString());
                if (WardenObjectiveManager.ActiveWardenObjective(ConnectedReactor.SpawnNode.LayerType).Type == (eWardenObjectiveType)eCustomObjectiveType.RealisticReactor)
                {
                    SetupAsObjective();
                }
            }
        }

        /// <summary>
        /// Gives the reactor's terminal item its key, floor location and floor inventory flags, and
        /// wraps its detailed info.
        /// </summary>
        private void SetupTerminalItem(iTerminalItem item)
        {
            item.Setup("NUCLEAR_REACTOR_RE_38");
            item.FloorItemLocation = ConnectedReactor.SpawnNode.m_zone.NavInfo.GetFormattedText(LG_NavInfoFormat.Full_And_Number_With_Underscore);
            item.FloorItemStatus = eFloorInventoryObjectStatus.Flag;
            item.FloorItemType = eFloorInventoryObjectType.Normal;
            item.ShowInFloorInventory = true;
            item.SpawnNode = ConnectedReactor.SpawnNode;
            // The detailed-info callback returns a new list: a separator, a heading, every default
            // detail line in order, then a closing separator. Three default lines therefore give
            // seven lines.
            item.OnWantDetailedInfo = (Il2CppSystem.Func<Il2CppSystem.Collections.Generic.List<string>, Il2CppSystem.Collections.Generic.List<string>>)new Func<Il2CppSystem.Collections.Generic.List<string>, Il2CppSystem.Collections.Generic.List<string>>((defaultDetails) =>
            {
                var list = new Il2CppSystem.Collections.Generic.List<string>();
                list.Add("----------------------------------------------------------------");
                list.Add("NUCLEAR POWER REACTOR");
                for (int i = 0; i < defaultDetails.Count; i++)
                {
                    list.Add(defaultDetails[i]);
                }
                list.Add("----------------------------------------------------------------");
                return list;
            });
        }

        /// <summary>
        /// The order of steps matters. Settings and zoneInfos come before the rounds are built. The
        /// reactor terminal exists before SetupRounds and before the startup command is attached.
        /// m_isSetup is set last, so Update only ticks rounds once everything exists.
        /// </summary>
        public void SetupAsObjective()
        {
            // The seed passed to the constructor is replaced at once by a draw from
            // Builder.SessionSeedRandom, so round randomness follows the session seed.
            m_random = new C1ReactorRandom(2024);
            m_random.Seed = Builder.SessionSeedRandom.Range(int.MinValue, int.MaxValue, "GENERATE_ROUND_SEED");

            m_stateReplicator = new NET_StateReplicator<pC1ReactorState, pC1ReactorInteraction>(SNetwork.SNet_ChannelType.GameOrderCritical, SNetwork.SNet_ChannelType.GameOrderCritical, SNet_Replication.AllocateKey(SNet_ReplicatorType.StateReplicator, 0), this);
            // Starts unsynced at Idle, with roundIndex -1 and zero temperature and offset; this
            // matches RoundIndex being set to -1 at the end of setup.
            m_stateReplicator.SetStateUnsynced(new pC1ReactorState
            {
                offset = 0,
                roundIndex = -1,
                status = eC1ReactorStatus.Idle,
                temperature = 0
            });
            NET_Replicator.AddReplicator(m_stateReplicator);

            ConnectedReactor.m_serialNumber = 38;
            ConnectedReactor.m_itemKey = "NUCLEAR_REACTOR_RE_38";
            ConnectedReactor.m_terminalItem = GOUtil.GetInterfaceFromComp<iTerminalItem>(ConnectedReactor.m_terminalItemComp);

            // Settings come from C1ReactorPuzzleSettings.json under ConfigManager.CustomPath.
            // File.ReadAllText throws if the file is absent, which aborts the rest of this method
            // after the replicator has already been added.
            var settingsJson = File.ReadAllText(Path.Combine(ConfigManager.CustomPath, "C1ReactorPuzzleSettings.json"));
            Settings = Newtonsoft.Json.JsonConvert.DeserializeObject<C1ReactorPuzzleSettings>(settingsJson);

            zoneInfos = new List<ZoneInfo>();

            // Builds one ZoneInfo per valid zone in the settings. The Get*Terminal methods iterate
            // this list, so it must be filled before anything calls them.
            foreach (var zone in Settings.ReactorSettings.ValidZones)
            {
                zoneInfos.Add(new ZoneInfo(this, zone));
            }

            // Builds the rounds from settings without setting them up; SetupRounds runs later,
            // once the reactor terminal exists.
            InitRounds();

            SetupTerminalItem(ConnectedReactor.m_terminalItem);

            // Points the gather text fragment of the reactor's layer at the reactor's item key.
            WardenObjectiveManager.SetObjectiveTextFragment(ConnectedReactor.SpawnNode.LayerType, eWardenTextFragment.S02X00_Gather, ConnectedReactor.m_itemKey);
            m_objectiveItem = new ObjectiveItem(this);
            CustomObjectiveManager.RegisterObjectiveItemForCollection(ConnectedReactor.SpawnNode.LayerType, m_objectiveItem);

            // Spawns the reactor's own terminal from its prefab at the terminal alignment point
            // and keeps it as an ExtendedTerminal, the type the startup command is added to.
            ConnectedReactor.m_terminal = GOUtil.SpawnChildAndGetComp<LG_ComputerTerminal>(ConnectedReactor.m_terminalPrefab, ConnectedReactor.m_terminalAlign);
            ConnectedReactor.m_terminal.Setup();
            ReactorTerminal = (ExtendedTerminal)ConnectedReactor.m_terminal;

            SetupRounds();

            // With no rounds configured, the master reports the objective item solved straight away.
            if(Rounds.Count == 0 && NET.IsMaster)
            {
                // Edge case, solve right away
                CustomObjectiveManager.OnLocalPlayerSolvedObjectiveItem(ConnectedReactor.SpawnNode.LayerType, m_objectiveItem);
            }

            // Attaches the startup command to the reactor terminal only after the rounds have been
            // set up.
            m_reactorStartupCommand = new ReactorStartupCommand(this);
            ReactorTerminal.AddCustomCommand(m_reactorStartupCommand);

            // Each round is told that generation is complete only after all rounds have been set
            // up.
            foreach(var round in Rounds)
            {
                round.OnGenerationComplete();
            }

            // A ChainedPuzzleToActive of 0 means no puzzle is created; on AwaitStartup,
            // OnStateChange then calls the solved callback directly on the master.
            var chainedPuzzle = WardenObjectiveManager.ActiveWardenObjective(ConnectedReactor.SpawnNode.LayerType).ChainedPuzzleToActive;
            if (chainedPuzzle != 0)
            {
                // The puzzle is placed at the reactor terminal's security scan alignment, and
                // solving it starts the first round through OnStartupChainedPuzzleSolved.
                m_chainedPuzzle = ChainedPuzzleManager.CreatePuzzleInstance(chainedPuzzle, ConnectedReactor.SpawnNode.m_area, ReactorTerminal.Terminal.m_wardenObjectiveSecurityScanAlign.position, ReactorTerminal.Terminal.m_wardenObjectiveSecurityScanAlign);
                m_chainedPuzzle.OnPuzzleSolved += (Il2CppSystem.Action)new System.Action(OnStartupChainedPuzzleSolved);
            }

            // Update ticks rounds only after this flag is set.
            m_isSetup = true;
            RoundIndex = -1; // Leaving startup phase.
        }

        /// <summary>
        /// Each round gets its position in the list as its index, so Rounds[i] is built with index
        /// i; calling this again replaces every round.
        /// </summary>
        public void InitRounds()
        {
            Rounds = new List<C1ReactorRound>();
            foreach (var round in Settings.ReactorSettings.Rounds)
            {
                Rounds.Add(new C1ReactorRound(Rounds.Count, this, round));
            }
        }
        /// <summary>
        /// Calls Setup on every round in list order.
        /// </summary>
        public void SetupRounds()
        {
            foreach (var round in Rounds)
            {
                round.Setup();
            }
        }
        /// <summary>
        /// A convenience overload that packs its arguments into a pC1ReactorInteraction; arguments
        /// a given type does not use keep their defaults.
        /// </summary>
        public void AttemptInteract(eC1ReactorInteractionType type, string code = null, string ip = null, float newTemperature = 0, float offset = 0, C1ReactorRoundStateName newRoundState = C1ReactorRoundStateName.None)
        {
            AttemptInteract(new pC1ReactorInteraction
            {
                type = type,
                code = new pC1ReactorCode()
                {
                    Code = code
                },
                ip = new pC1ReactorIP()
                {
                    IP = ip
                },
                newTemperature = newTemperature,
                offset = offset,
                newRoundState = newRoundState
            });
        }
        /// <summary>
        /// Copies the replicated state, changes it only when the interaction type is allowed from
        /// the current status, and hands the new state and the interaction to the replicator. A
        /// disallowed request is dropped silently. The normal status path is Idle, AwaitStartup,
        /// Prep, WarmUp, Waves, Verification, then Prep of the next round, with Failed reachable
        /// from Waves or Verification.
        /// </summary>
        public void AttemptInteract(pC1ReactorInteraction interaction)
        {
            var currentState = m_stateReplicator.State;
            switch (interaction.type)
            {
                case eC1ReactorInteractionType.InitiateStartup:
                    // Startup is accepted only from Idle. Only the master reports the objective
                    // item as found, and round index 0 and temperature 0 are staged for the first
                    // round.
                    if(currentState.status == eC1ReactorStatus.Idle)
                    {
                        if (NET.IsMaster)
                        {
                            CustomObjectiveManager.OnLocalPlayerFoundObjectiveItem(ConnectedReactor.SpawnNode.LayerType, m_objectiveItem);
                        }
                        currentState.roundIndex = 0;
                        currentState.status = eC1ReactorStatus.AwaitStartup;
                        currentState.temperature = 0f;
                        m_stateReplicator.InteractWithState(currentState, interaction);
                    }
                    break;
                case eC1ReactorInteractionType.UploadCode:
                    // Uploads are accepted only during Verification. The status stays
                    // Verification, and OnStateChange treats a Verification-to-Verification change
                    // as an upload attempt using the stored IP and code.
                    if (currentState.status == eC1ReactorStatus.Verification)
                    {
                        currentState.interactIP = interaction.ip;
                        currentState.interactCode = interaction.code;
                        m_stateReplicator.InteractWithState(currentState, interaction);
                    }
                    break;
                case eC1ReactorInteractionType.StartNextRound:
                    // From AwaitStartup, RoundIndex is still -1, so the check is 0 < Rounds.Count
                    // and the next index is 0. From Verification, the next index is RoundIndex +
                    // 1. With three rounds, finishing index 2 gives 3, which is not below 3, so
                    // the status becomes Solved with roundIndex 3.
                    if (currentState.status == eC1ReactorStatus.AwaitStartup || currentState.status == eC1ReactorStatus.Verification)
                    {
                        if(RoundIndex + 1 < Rounds.Count)
                        {
                            currentState.roundIndex = currentState.status == eC1ReactorStatus.AwaitStartup ? 0 : RoundIndex + 1;
                            currentState.status = eC1ReactorStatus.Prep;
                            m_stateReplicator.InteractWithState(currentState, interaction);
                        } else
                        {
                            currentState.status = eC1ReactorStatus.Solved;
                            currentState.roundIndex = Rounds.Count;
                            m_stateReplicator.InteractWithState(currentState, interaction);
                        }
                    }
                    break;
                case eC1ReactorInteractionType.ChangeReactorRoundState:
                    // Each status accepts only the next phase named by newRoundState, plus Failed
                    // from Waves or Verification. Any other pairing, including any request made
                    // while Idle, Solved or Failed, leaves the state alone. The offset is copied
                    // into the state with each accepted change.
                    switch (currentState.status)
                    {
                        case eC1ReactorStatus.AwaitStartup:
                            if (interaction.newRoundState == C1ReactorRoundStateName.Preparing)
                            {
                                currentState.offset = interaction.offset;
                                currentState.status = eC1ReactorStatus.Prep;
                                m_stateReplicator.InteractWithState(currentState, interaction);
                            } 
                            break;
                        case eC1ReactorStatus.Prep:
                            if(interaction.newRoundState == C1ReactorRoundStateName.Warmup)
                            {
                                currentState.offset = interaction.offset;
                                currentState.status = eC1ReactorStatus.WarmUp;
                                m_stateReplicator.InteractWithState(currentState, interaction);
                            }
                            break;
                        case eC1ReactorStatus.WarmUp:
                            if (interaction.newRoundState == C1ReactorRoundStateName.Waves)
                            {
                                currentState.offset = interaction.offset;
                                currentState.status = eC1ReactorStatus.Waves;
                                m_stateReplicator.InteractWithState(currentState, interaction);
                            }
                            break;
                        case eC1ReactorStatus.Waves:
                            if (interaction.newRoundState == C1ReactorRoundStateName.Verification)
                            {
                                currentState.offset = interaction.offset;
                                currentState.status = eC1ReactorStatus.Verification;
                                m_stateReplicator.InteractWithState(currentState, interaction);
                            } else if(interaction.newRoundState == C1ReactorRoundStateName.Failed)
                            {
                                currentState.offset = interaction.offset;
                                currentState.status = eC1ReactorStatus.Failed;
                                m_stateReplicator.InteractWithState(currentState, interaction);
                            }
                            break;
                        case eC1ReactorStatus.Verification:
                            if (interaction.newRoundState == C1ReactorRoundStateName.Failed)
                            {
                                currentState.offset = interaction.offset;
                                currentState.status = eC1ReactorStatus.Failed;
                                m_stateReplicator.InteractWithState(currentState, interaction);
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Reacts to the new replicated status. For Verification, Solved and Failed it also checks
        /// the old status so that repeats are told apart from new phases.
        /// </summary>
        public void OnStateChange(pC1ReactorState oldState, pC1ReactorState newState, bool isRecall = false)
        {
            if (newState.status == eC1ReactorStatus.AwaitStartup)
            {
                ReactorTerminal.AddOutput("Initiating reactor startup...", true);
                // Only the master starts the chained puzzle or, when there is none, runs the
                // solved callback itself.
                if (SNet.IsMaster)
                {
                    if(m_chainedPuzzle != null)
                    {
                        m_chainedPuzzle.MasterActivate();
                    } else
                    {
                        Debug.LogWarning("TODO: Create chained puzzle and use it in objective");
                        OnStartupChainedPuzzleSolved();
                    }
                }
            } else if (newState.status == eC1ReactorStatus.Prep)
            {
                // Leaves the previous round first; while RoundIndex is -1, CurrentRound is null
                // and no exit runs. RoundIndex then takes the replicated index, so the round
                // entered is Rounds[newState.roundIndex].
                CurrentRound?.OnRoundExit();
                RoundIndex = newState.roundIndex;
                Debug.Log("Current round index: " + RoundIndex.ToString());
                CurrentRound.OnRoundEnter();
                CurrentRound.OnStateChange(C1ReactorRoundStateName.Preparing, newState.offset);
            } else if (newState.status == eC1ReactorStatus.WarmUp)
            {
                CurrentRound.OnStateChange(C1ReactorRoundStateName.Warmup, newState.offset);
            } else if(newState.status == eC1ReactorStatus.Waves)
            {
                CurrentRound.OnStateChange(C1ReactorRoundStateName.Waves, newState.offset);
            } else if(newState.status == eC1ReactorStatus.Verification)
            {
                // A second Verification state means an upload request rather than a new phase.
                // Exceptions from the upload are logged so that the state handler keeps running.
                if(oldState.status == eC1ReactorStatus.Verification)
                {
                    try
                    {
                        CurrentRound.Upload.OnAttemptUpload(newState.interactIP.IP, newState.interactCode.Code);
                    } catch (Exception ex)
                    {
                        Debug.LogError("Error occured whilst trying to upload: " + ex);
                    }
                } else
                {
                    CurrentRound.OnStateChange(C1ReactorRoundStateName.Verification, newState.offset);
                }
            } else if(newState.status == eC1ReactorStatus.Solved)
            {
                // Repeats of Solved are ignored, so the solve side effects run only once.
                if(oldState.status == newState.status)
                {
                    return;
                }
                m_isSolved = true;
                // Setting RoundIndex to -1 makes CurrentRound null, which stops Update from
                // ticking any round; the interaction message and timer are then hidden.
                RoundIndex = -1;
                if (NET.IsMaster)
                {
                    CustomObjectiveManager.OnLocalPlayerSolvedObjectiveItem(ConnectedReactor.SpawnNode.LayerType, m_objectiveItem);
                }
                GuiManager.InteractionLayer.MessageVisible = false;
                GuiManager.InteractionLayer.TimerVisible = false;
            } else if (newState.status == eC1ReactorStatus.Failed)
            {
                // Repeats of Failed are ignored, so the power-down sound plays once; RoundIndex -1
                // again stops round updates.
                if (oldState.status == newState.status)
                {
                    return;
                }
                RoundIndex = -1;
                ConnectedReactor.m_sound.Post(EVENTS.REACTOR_POWER_DOWN);
                GuiManager.InteractionLayer.MessageVisible = false;
                GuiManager.InteractionLayer.TimerVisible = false;
            }
        }

        /// <summary>
        /// Runs when the startup chained puzzle is solved, or directly on the master when there is
        /// none. StartNextRound from AwaitStartup moves the reactor to round 0's Prep.
        /// </summary>
        private void OnStartupChainedPuzzleSolved()
        {
            AttemptInteract(eC1ReactorInteractionType.StartNextRound);
        }

        /// <summary>
        /// Builds a rising power level for 15 seconds, cuts the lights, waits 10 seconds and then
        /// explodes. The RTPC value rises from 0 to 100 over the 15 seconds, so 7.5 s gives 50.
        /// </summary>
        private IEnumerator OverheatEventSequence(bool isMaster)
        {
            ConnectedReactor.m_sound.Post(EVENTS.BULKHEAD_ENTRANCE_THREAT_OVERLOAD_LOOP);
            ConnectedReactor.m_sound.Post(EVENTS.REACTOR_POWER_LEVEL_1_TO_3_TRANSITION);
            float startTime = Time.time;
            while (Time.time - startTime < 15f)
            {
                ConnectedReactor.m_sound.SetRTPCValue(GAME_PARAMETERS.REACTOR_POWER, (Time.time - startTime) / 15f * 100);
                yield return null;
            }

            ConnectedReactor.m_sound.SetRTPCValue(GAME_PARAMETERS.REACTOR_POWER, 100);
            ConnectedReactor.m_sound.Post(EVENTS.LIGHTS_OFF_GLOBAL);
            ConnectedReactor.m_sound.Post(EVENTS.REACTOR_POWER_DOWN);

            yield return new WaitForSeconds(10f);

            ConnectedReactor.m_sound.Post(EVENTS.STICKYMINEEXPLODE);

            // isMaster is captured when the sequence starts, so only the master's copy deals
            // damage: 1000 explosion damage, centred on the reactor, to every player and enemy
            // agent found.
            if (isMaster)
            {
                var agents = FindObjectsOfType<Agent>();
                for (var i = 0; i < agents.Length; i++)
                {
                    if (agents[i].Type == AgentType.Player)
                    {
                        var player = agents[i].TryCast<PlayerAgent>();
                        if (player != null)
                        {
                            player.Damage.ExplosionDamage(1000f, ConnectedReactor.transform.position, Vector3.one * 5000f);
                        }
                    }
                    else if (agents[i].Type == AgentType.Enemy)
                    {
                        var enemy = agents[i].TryCast<Enemies.EnemyAgent>();
                        if (enemy != null)
                        {
                            enemy.Damage.ExplosionDamage(1000f, ConnectedReactor.transform.position, Vector3.one * 5000f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs OverheatEventSequence through CoroutineHandler. Every client plays the sound and
        /// lights sequence, and only the master deals the damage.
        /// </summary>
        public void PerformOverheatEvent()
        {
            CoroutineHandler.Add(OverheatEventSequence(NET.IsMaster));
        }
        /// <summary>
        /// Ticks only the current round, and only after SetupAsObjective has finished; while
        /// RoundIndex is -1 nothing runs.
        /// </summary>
        private void Update()
        {
            if (m_isSetup)
            {
                CurrentRound?.Update();
            }
        }

        /// <summary>
        /// Collects the zones that may take a code terminal, picks one with the given random, then
        /// picks one of that zone's terminals. Returns null when no zone qualifies or the chosen
        /// zone has no terminals; in the second case the zone draw has already been used and the
        /// zone is not marked. Only a successful pick sets SpawnedCodeTerminal, so the same zone is
        /// not chosen for a code terminal again.
        /// </summary>
        internal ITerminalInfo GetCodeTerminal(IRandom random)
        {
            var validZones = new List<ZoneInfo>();
            foreach (var zoneInfo in zoneInfos)
            {
                if (zoneInfo.ValidCodeTerminalSpawn)
                {
                    validZones.Add(zoneInfo);
                }
            }
            if (validZones.Count == 0)
            {
                // Edge case...
                return null;
            }

            // Zone and terminal draws use distinct labels and always run in the same order: zone
            // first, then terminal.
            var selectedZoneInfo = validZones[random.Range(0, validZones.Count, "CODE.SELECT_ZONE")];
            var layer = GameInfo.GetLayerFromFloor(Builder.CurrentFloor, selectedZoneInfo.Layer);
            var zone = GameInfo.GetZoneFromLayer(layer, selectedZoneInfo.ZoneIndex);

            var terminals = GameInfo.GetTerminalsInZone(zone);
            if (terminals.Count == 0)
            {
                Debug.LogError($"Failed to build code terminal as there are no terminals in the zone (alias: {zone?.Alias}, localIndex: {zone?.LocalIndex})");
                return null;
            }

            selectedZoneInfo.SpawnedCodeTerminal = true;
            var terminal = (ExtendedTerminal)terminals[random.Range(0, terminals.Count, "CODE.SELECT_TERMINAL")];
            return selectedZoneInfo.GetInfo(terminal);

        }

        /// <summary>
        /// Works like GetCodeTerminal for the management role, with its own draw labels and the
        /// SpawnedManagementTerminal flag.
        /// </summary>
        internal ITerminalInfo GetManagementTerminal(IRandom random)
        {
            var validZones = new List<ZoneInfo>();
            foreach (var zoneInfo in zoneInfos)
            {
                if (zoneInfo.ValidManagementTerminalSpawn)
                {
                    validZones.Add(zoneInfo);
                }
            }
            if (validZones.Count == 0)
            {
                // Edge case...
                return null;
            }

            var selectedZoneInfo = validZones[random.Range(0, validZones.Count, "MANAGEMENT.SELECT_ZONE")];
            var layer = GameInfo.GetLayerFromFloor(Builder.CurrentFloor, selectedZoneInfo.Layer);
            var zone = GameInfo.GetZoneFromLayer(layer, selectedZoneInfo.ZoneIndex);

            var terminals = GameInfo.GetTerminalsInZone(zone);
            if (terminals.Count == 0)
            {
                Debug.LogError($"Failed to build management terminal as there are no terminals in the zone (alias: {zone?.Alias}, localIndex: {zone?.LocalIndex})");
                return null;
            }

            selectedZoneInfo.SpawnedManagementTerminal = true;
            var terminal = (ExtendedTerminal)terminals[random.Range(0, terminals.Count, "MANAGEMENT.SELECT_TERMINAL")];
            return selectedZoneInfo.GetInfo(terminal);
        }

        /// <summary>
        /// Works like GetCodeTerminal for the upload role, and also logs an error when no zone
        /// qualifies.
        /// </summary>
        internal ITerminalInfo GetUploadTerminal(IRandom random)
        {
            var validZones = new List<ZoneInfo>();
            foreach (var zoneInfo in zoneInfos)
            {
                if (zoneInfo.ValidUploadTerminalSpawn)
                {
                    validZones.Add(zoneInfo);
                }
            }
            if (validZones.Count == 0)
            {
                Debug.LogError("Failed to find a zone with a valid upload terminal spawn");
                // Edge case...
                return null;
            }

            var selectedZoneInfo = validZones[random.Range(0, validZones.Count, "UPLOAD.SELECT_ZONE")];
            var layer = GameInfo.GetLayerFromFloor(Builder.CurrentFloor, selectedZoneInfo.Layer);
            var zone = GameInfo.GetZoneFromLayer(layer, selectedZoneInfo.ZoneIndex);

            var terminals = GameInfo.GetTerminalsInZone(zone);
            if(terminals.Count == 0)
            {
                Debug.LogError($"Failed to build upload terminal as there are no terminals in the zone (alias: {zone?.Alias}, localIndex: {zone?.LocalIndex})");
                return null;
            }

            selectedZoneInfo.SpawnedUploadTerminal = true;
            var terminal = (ExtendedTerminal)terminals[random.Range(0, terminals.Count, "UPLOAD.SELECT_TERMINAL")];
            return selectedZoneInfo.GetInfo(terminal);
        }

        /// <summary>
        /// Describes what a round uses from a terminal: the terminal itself, its zone's door
        /// settings, and hooks for round start, terminal setup and verification start.
        /// </summary>
        public interface ITerminalInfo
        {
            C1ReactorPuzzleDoorSettings DoorSettings { get; }
            ExtendedTerminal Terminal { get; }
            void OnRoundStart();
            void OnTerminalSetup();
            void OnVerificationStart();
        }

        /// <summary>
        /// Lets the reactor's own terminal stand in as an ITerminalInfo. It has no zone, so
        /// DoorSettings is null, and all three phase hooks do nothing.
        /// </summary>
        public class ReactorTerminalInfo : ITerminalInfo
        {
            private C1ReactorPuzzle reactor;
            public C1ReactorPuzzleDoorSettings DoorSettings => null;

            public ExtendedTerminal Terminal => reactor.ReactorTerminal;

            public ReactorTerminalInfo(C1ReactorPuzzle reactor)
            {
                this.reactor = reactor;
            }

            public void OnRoundStart()
            {
                // Do nothing
            }

            public void OnTerminalSetup()
            {
                // Do nothing
            }

            public void OnVerificationStart()
            {
                // Do nothing
            }
        }
    }
}
