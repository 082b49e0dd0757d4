/*
 * Holds per-expedition progress states, loads them from a JSON file in the custom content folder,
 * and shares the host's copy with other players over custom packets. Create builds a persistent
 * GameObject whose Awake reads or creates the file. A Harmony postfix on player events gives each
 * set-up player agent a PlayerAgentPacks entry in a static list, and that entry's Init requests
 * data from the host. A client keeps the host's reply in levelData, which LevelData prefers over
 * the local file. OnLevelEnter reads those states to show delayed warden intel text and, on the
 * host only, to open a security door.
 */
using Fendavex.RundownExperiment.Utils;
using Fendavex.RundownExperiment.Utils.CustomSNet;
using Fendavex.RundownExperiment.Utils.CustomSNet.Shared;
using HarmonyLib;
using MTFO.Managers;
using Newtonsoft.Json;
using Player;
using SNetwork;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Fendavex.RundownExperiment.Progression
{
    public class LevelProgression : MonoBehaviour
    {
        #region Messages

        /// <summary>
        /// A2ObjectiveStatusText chooses between these two from CompletedA1Uplink at display time;
        /// the strings use Unity rich-text size and color tags.
        /// </summary>
        static readonly string A2_LOCK = "> msgCat::Obj.Error\r\n>\r\n<size=200%><color=red>Establish uplinks in <color=orange>EXP::A$1</color> to lift lockdown</color></size>";
        static readonly string A2_UNLOCK = "> msgCat::Obj.Info\r\n>\r\n<size=200%><color=red>Uplinks established - Lockdown to <color=orange>ZONE_21</color> lifted</color></size>";

        /// <summary>
        /// Public; the A2, B1 and B2 coroutines show COMPLETED only while CompletedA2Generator is
        /// true.
        /// </summary>
        public static readonly string A2_NOTCOMPLETED = "> msgCat::Obj.Error\r\n>\r\n<size=200%><color=red>Sector's power grid is offline - Activate Backup Generator Cluster in <color=orange>EXP::A$2</color></color></size>";
        public static readonly string A2_COMPLETED = "> msgCat::Obj.Info\r\n>\r\n<size=200%><color=red>Backup Generator Cluster ONLINE - Power in current sector restored</color></size>";

        /// <summary>
        /// B2ObjectiveStatusText shows MAIN only when both RetrievedB2Cells and FixedFogB1 hold,
        /// otherwise CELLS.
        /// </summary>
        static readonly string B2_COMPLETE_MAIN = "> msgCat::Obj.Info\r\n>\r\n<size=200%><color=red>NO EXCESS FOG DETECTED - PROCEED WITH MAIN OBJECTIVE</color></size>";
        static readonly string B2_COMPLETE_CELLS = "> msgCat::Obj.Info\r\n>\r\n<size=175%><color=red>EXCESS FOG DETECTED - COLLECT <color=orange>3</color> CELLS AND RETURN TO <color=orange>EXP::B$1</color> TO OVERCLOCK FOG CLEARANCE SYSTEMS</color></size>";
        #endregion

        #region Packets

        /// <summary>
        /// Explicit offsets pin the five states to 4-byte slots at 0 to 16 and the sender at 20, so
        /// every peer must build the packet with the same layout. RawProgressionData reads and
        /// writes these slots in the same a1 to b3 order.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct pProgressionData : ICustomPacket
        {
            [FieldOffset(0)]
            public int a1State;
            [FieldOffset(4)]
            public int a2State;
            [FieldOffset(8)]
            public int b1State;
            [FieldOffset(12)]
            public int b2State;
            [FieldOffset(16)]
            public int b3State;

            [FieldOffset(20)]
            public pCustomPlayer source;
            public pCustomPlayer GetSource() => source;
        }

        /// <summary>
        /// Carries only the sender; the host's handler does not read it, so receiving the packet is
        /// itself the request.
        /// </summary>
        public struct pRequestProgressionData : ICustomPacket
        {
            public pCustomPlayer source;
            public pCustomPlayer GetSource() => source;
        }

        /// <summary>
        /// Holds a pair of packets registered on one agent's replicator. PlayerEventHook keeps at
        /// most one pack per SNet player in playersWithPackets.
        /// </summary>
        public class PlayerAgentPacks
        {
            //PACKET FOR REQUESTING MASTER'S PROGRESSION SAVE
            CustomSNet_Packet<pProgressionData> m_progressionDataPacket;
            CustomSNet_Packet<pRequestProgressionData> m_requestProgressionDataPacket;
            PlayerAgent player;
            ReplicatorWrapper replicator;

            public PlayerAgent Owner => player;

            public PlayerAgentPacks(PlayerAgent player)
            {
                this.player = player;

                ConsoleDebug.WriteLine("Creating packets for player " + player.PlayerName);
                // Both handlers are bound to this instance, so an incoming packet is handled with
                // this pack's player as context.
                replicator = ReplicatorWrapper.GetOrCreateWrapper(player.m_replicator);
                m_progressionDataPacket = replicator.CreateCustomPacket<pProgressionData>(OnReceiveProgressionData, null);
                m_requestProgressionDataPacket = replicator.CreateCustomPacket<pRequestProgressionData>(OnReceiveRequestProgressionData, null);
            }
            /// <summary>
            /// A request goes out whichever of the local agent and the host's agent is set up
            /// second. On a client whose own agent arrives first, the first branch sends; when the
            /// host's agent arrives later, the loop finds the local pack and sends again, so two
            /// requests go out. If the host's agent arrives first, the loop finds no local pack
            /// yet, and only the later local Init sends. The pack must already be in the list for
            /// these loops to include it.
            /// </summary>
            public void Init()
            {
                ConsoleDebug.WriteLine("> Init: " + player.PlayerName);
                if (player.IsLocallyOwned)
                {
                    ConsoleDebug.WriteLine("- Player is locally owned");
                    if (!player.Owner.IsMaster)
                    {
                        pRequestProgressionData data = new pRequestProgressionData();
                        data.source.Set(player);
                        this.SendRequestProgressionData(data);
                        ConsoleDebug.WriteLine("Sending request for progression data");
                    }
                }
                if (player.Owner.IsMaster)
                {
                    ConsoleDebug.WriteLine("Packet owner is master");
                    for (int i = 0; i < playersWithPackets.Count; i++)
                    {
                        PlayerAgentPacks pack = playersWithPackets[i];
                        ConsoleDebug.WriteLine($"playersWithPackets[index].player.PlayerName = {pack.player.PlayerName}");
                        if (pack.player.IsLocallyOwned)
                        {
                            pRequestProgressionData data = new pRequestProgressionData();
                            // The source here is the host's agent, not the local one.
                            data.source.Set(player);
                            pack.SendRequestProgressionData(data);
                            ConsoleDebug.WriteLine("Sending request for progression data");
                        }
                    }
                }
                ConsoleDebug.WriteLine("Player set up...");
            }

            /// <summary>
            /// Only a locally owned agent's pack sends, and always to the current master, on the
            /// non-critical game channel.
            /// </summary>
            public void SendRequestProgressionData(pRequestProgressionData data)
            {
                if (player.IsLocallyOwned)
                {
                    this.m_requestProgressionDataPacket.Send(data, SNet_ChannelType.GameNonCritical, SNet.Master);
                }
            }

            /// <summary>
            /// For a local agent the data is addressed to its own owner; for a remote agent it goes
            /// out through every local pack, addressed to the remote agent's owner.
            /// </summary>
            public void SendProgressionData(pProgressionData data)
            {
                ConsoleDebug.WriteLine("> SendProgressionData: one arg parameter");
                if (player.IsLocallyOwned)
                {
                    SendProgressionData(data, player.Owner);
                    return;
                }
                for (int i = 0; i < playersWithPackets.Count; i++)
                {
                    PlayerAgentPacks pack = playersWithPackets[i];
                    if (pack.player.IsLocallyOwned)
                    {
                        pack.SendProgressionData(data, player.Owner);
                    }
                }
            }

            public void SendProgressionData(pProgressionData data, SNet_Player netPlayer)
            {
                ConsoleDebug.WriteLine("> SendProgressionData: SENDING PROGRESSION DATA!!!");
                this.m_progressionDataPacket.Send(data, SNet_ChannelType.GameNonCritical, netPlayer);
            }

            /// <summary>
            /// Acts only on the local agent's pack. It replaces Instance.levelData outright, so
            /// later reads of LevelData and the progress properties use the received states; the
            /// checks below only log.
            /// </summary>
            public void OnReceiveProgressionData(pProgressionData data)
            {
                if (player.IsLocallyOwned)
                {
                    Console.WriteLine("> OnReceiveProgressionData: RECEIVED RAW PROGRESSION DATA!!!");
                    Console.WriteLine("> OnReceiveProgressionData.Data: " + JsonConvert.SerializeObject(data));
                    RawProgressionData incomingData = new RawProgressionData(data);
                    Instance.levelData = incomingData;

                    if (incomingData.a1 >= A1State.CompletedUplink)
                    {
                        Console.WriteLine("> A1: COMPLETED UPLINK");
                    }

                    if (incomingData.a2 >= A2State.PoweredGeneratorCluster)
                    {
                        Console.WriteLine("> A2: POWERED GENERATOR CLUSTER");
                    }

                    if (incomingData.b1 >= B1State.OverclockedFogSystems)
                    {
                        Console.WriteLine("> B1: OVERCLOCKED FOG SYSTEMS");
                    }

                    if (incomingData.b2 == B2State.GotCells)
                    {
                        Console.WriteLine("> B2: GOT CELLS");
                    }
                }
            }

            /// <summary>
            /// Runs only on the host. It picks the first pack whose agent belongs to the master and
            /// builds the packet from the host's file data, with that agent as source. It sends the
            /// packet to the owner of the agent whose pack received the request. With no
            /// master-owned pack yet, nothing is sent, and Instance.Data must already be set, which
            /// Awake does only when custom content exists.
            /// </summary>
            public void OnReceiveRequestProgressionData(pRequestProgressionData data)
            {
                if (SNet.IsMaster)
                {
                    ConsoleDebug.WriteLine("> OnReceiveRequestProgressionData: RECEIVED REQUEST!!!");
                    for (int i = 0; i < playersWithPackets.Count; i++)
                    {
                        PlayerAgentPacks pack = playersWithPackets[i];
                        if (pack.player.Owner.IsMaster)
                        {
                            Console.WriteLine("> SENDING PROGRESSION DATA! ");
                            SendProgressionData(Instance.Data.ToData(pack.player), player.Owner);
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        #region Patches

        [HarmonyPatch(typeof(SNet_GlobalManager), nameof(SNet_GlobalManager.OnPlayerEvent))]
        public static class PlayerEventHook
        {
            /// <summary>
            /// Acts only on PlayerAgentSetupDone. A player who already has a pack is skipped, so
            /// repeated setup events add no duplicates. Otherwise the agent is wrapped, added to
            /// the list and then initialised, in that order so Init's loops see the new pack. A
            /// player with no castable agent gets nothing.
            /// </summary>
            public static void Postfix(SNet_Player player, SNet_PlayerEvent playerEvent)
            {
                if (playerEvent == SNet_PlayerEvent.PlayerAgentSetupDone)
                {
                    ConsoleDebug.WriteLine($"Received setup for player {player.NickName} (LOOKUP ID: {player.Lookup})");
                    for (int i = 0; i < playersWithPackets.Count; i++)
                    {
                        PlayerAgentPacks pack = playersWithPackets[i];
                        if (pack.Owner.Owner == player)
                        {
                            ConsoleDebug.WriteLine($"> FOUND EXISTING SHITASS! (SIZE: {playersWithPackets.Count}, SHITASS: {player.NickName})");
                            return;
                        }
                    }

                    Player.PlayerAgent playerAgent = player.PlayerAgent?.TryCast<Player.PlayerAgent>();
                    if (playerAgent != null)
                    {
                        PlayerAgentPacks newPack = new PlayerAgentPacks(playerAgent);
                        playersWithPackets.Add(newPack);
                        newPack.Init();

                    }
                }
            }
        }

        [HarmonyPatch(typeof(PlayerAgent), nameof(PlayerAgent.Setup))]
        static class OnPlayerSetupHook
        {
            public static void Postfix(PlayerAgent __instance)
            {
            }
        }

        [HarmonyPatch(typeof(PlayerAgent), nameof(PlayerAgent.OnDespawn))]
        static class OnPlayerDespawnHook
        {
            /// <summary>
            /// Removes the first pack for the despawned agent and returns at once, so removing
            /// inside the loop never skips entries; a later setup event for the same player builds
            /// a fresh pack.
            /// </summary>
            public static void Postfix(PlayerAgent __instance)
            {
                ConsoleDebug.WriteLine("Despawned player");
                for (int i = 0; i < playersWithPackets.Count; i++)
                {
                    PlayerAgentPacks pack = playersWithPackets[i];
                    if (pack.Owner == __instance)
                    {
                        playersWithPackets.RemoveAt(i);
                        return;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Set only by Create; Instance is null until then.
        /// </summary>
        static LevelProgression instance;

        /// <summary>
        /// data mirrors the file on this machine; levelData is the last copy received from the host
        /// and stays null until one arrives.
        /// </summary>
        ProgressionData data;
        RawProgressionData levelData;

        public LevelProgression(IntPtr value) : base(value)
        {
        }

        public static PUI_WardenIntel Intel => GuiManager.PlayerLayer.m_wardenIntel;
        public static LevelProgression Instance => instance;
        /// <summary>
        /// Call once, since a second call makes another GameObject and replaces instance.
        /// AddComponent runs Awake before instance is assigned, so Awake must not use Instance;
        /// DontDestroyOnLoad keeps the component across scene loads.
        /// </summary>
        public static void Create()
        {
            var go = new GameObject("Level Progression");
            instance = go.AddComponent<LevelProgression>();
            UnityEngine.Object.DontDestroyOnLoad(go);
        }

        /// <summary>
        /// Without custom content this does nothing and data stays null. path is assigned after
        /// deserializing because it is JsonIgnore and never comes from the file. Saving right away
        /// creates the file with every state NotCompleted on first run, and otherwise rewrites the
        /// existing file in the serializer's form.
        /// </summary>
        void Awake()
        {
            if (ConfigManager.HasCustomContent)
            {
                string path = Path.Combine(ConfigManager.CustomPath, "RundownExperiment_Progression.data");
                if (File.Exists(path))
                {
                    data = JsonConvert.DeserializeObject<ProgressionData>(File.ReadAllText(path));
                    data.path = path;
                }
                else
                {
                    data = new ProgressionData();
                    data.path = path;
                }
                data.Save();
            }
        }

        public ProgressionData Data => data;
        /// <summary>
        /// A received host copy wins over the local file; on a machine that never received one this
        /// is the file data.
        /// </summary>
        public RawProgressionData LevelData => levelData ?? data;

        /// <summary>
        /// Ordered checks use &gt;=, so later members count as earlier milestones: a1 = GotDrugs
        /// (2) satisfies CompletedUplink (1), and b2 = DisabledLockdown (2) satisfies
        /// RetrievedB2Cells. The == checks match one member only; for example, an a2 value of 5
        /// cast from a packet makes CompletedA2Generator false.
        /// </summary>
        public bool CompletedA1Uplink => LevelData.a1 >= A1State.CompletedUplink;
        public bool CompletedA2Generator => LevelData.a2 == A2State.PoweredGeneratorCluster;
        public bool FixedFogB1 => LevelData.b1 >= B1State.OverclockedFogSystems;
        public bool RetrievedB2Cells => LevelData.b2 >= B2State.GotCells;
        public bool DisabledB2Lockdown => LevelData.b2 == B2State.DisabledLockdown;
        public bool RetrievedA1Drugs => LevelData.a1 == A1State.GotDrugs;
        public bool RetrievedB3Logs => LevelData.b3 >= B3State.GatheredLogs;

        /// <summary>
        /// Right Alt reloads the file from disk. On the host it resends the data to every player in
        /// the list, including the host itself, through that player's pack, using the host's agent as
        /// the source.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.RightAlt))
            {
                if (data != null)
                {
                    // Load copies the file's states into the existing object, so every holder of
                    // Data sees the change; it throws if the file has since been removed.
                    data.Load();
                    PlayerAgent localPlayer = Player.PlayerManager.GetLocalPlayerAgent();
                    if (localPlayer != null && localPlayer.Owner.IsMaster)
                    {
                        // Finds the first master-owned pack and uses its agent as the source for
                        // every send; break stops after that one pack.
                        for (int index = 0; index < playersWithPackets.Count; index++)
                        {
                            PlayerAgentPacks hostPack = playersWithPackets[index];
                            if (hostPack.Owner.Owner.IsMaster)
                            {
                                for (int i = 0; i < playersWithPackets.Count; i++)
                                {
                                    PlayerAgentPacks pack = playersWithPackets[i];
                                    pack.SendProgressionData(data.ToData(hostPack.Owner), pack.Owner.Owner);
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }
 
        /// <summary>
        /// Static, so the hooks and packs can use it without a component; entries are added on
        /// agent setup and removed on despawn.
        /// </summary>
        static List<PlayerAgentPacks> playersWithPackets = new List<PlayerAgentPacks>();
        /// <summary>
        /// State is read after the 10-second wait, not when the coroutine starts, so progress
        /// received from the host during the wait still decides the message; Intel is null-checked
        /// on each use.
        /// </summary>
        IEnumerator A2ObjectiveStatusText()
        {
            yield return new WaitForSeconds(10f);
            Intel?.SetWardenObjectiveText(CompletedA1Uplink ? A2_UNLOCK : A2_LOCK);
            Intel?.SetVisible(true, 10f);
        }

        IEnumerator A2CompletedStatusText()
        {
            yield return new WaitForSeconds(10f);
            Intel?.SetWardenObjectiveText(CompletedA2Generator ? A2_COMPLETED : A2_NOTCOMPLETED);
            Intel?.SetVisible(true, 10f);
        }

        /// <summary>
        /// Shows generator status at 10 seconds, then at 20 seconds the cell hint, the hint only
        /// while RetrievedB2Cells is false.
        /// </summary>
        IEnumerator B1ObjectiveStatusText()
        {
            yield return new WaitForSeconds(10f);
            Intel?.SetWardenObjectiveText(CompletedA2Generator ? A2_COMPLETED : A2_NOTCOMPLETED);
            Intel?.SetVisible(true, 10f);

            yield return new WaitForSeconds(10f);
            if (!RetrievedB2Cells)
            {
                Intel?.SetWardenObjectiveText("> msgCat::Obj.Error\r\n>\r\n<size=200%><color=red>Local scans show no cells in sector. Retrieve cells from <color=orange>EXP::B$2</color></color></size>");
                Intel?.SetVisible(true, 10f);
            }
        }

        /// <summary>
        /// Shows generator status at 10 seconds, then 15 seconds later (25 from start) the fog
        /// message, each visible for 10 seconds.
        /// </summary>
        IEnumerator B2ObjectiveStatusText()
        {
            yield return new WaitForSeconds(10f);
            Intel?.SetWardenObjectiveText(CompletedA2Generator ? A2_COMPLETED : A2_NOTCOMPLETED);
            Intel?.SetVisible(true, 10f);

            yield return new WaitForSeconds(15f);
            Intel?.SetWardenObjectiveText(RetrievedB2Cells && FixedFogB1 ? B2_COMPLETE_MAIN : B2_COMPLETE_CELLS);
            Intel?.SetVisible(true, 10f);
        }

        /// <summary>
        /// Chains three lookups: the layer of the given type on the current floor, then the zone at
        /// buildFromZoneIndex in that layer, then the security door in that zone linked to
        /// doorZoneIndex. Any missing step yields null. OnLevelEnter passes MainLayer, Zone_1 and
        /// Zone_0, which selects the door built from Zone_0 that links to Zone_1.
        /// </summary>
        public static LevelGeneration.LG_SecurityDoor GetSecurityDoor(LevelGeneration.LG_LayerType layerType, GameData.eLocalZoneIndex doorZoneIndex, GameData.eLocalZoneIndex buildFromZoneIndex) => GetSecurityDoorFromZone(GetZoneFromLayer(GetLayerFromFloor(LevelGeneration.Builder.CurrentFloor, layerType), buildFromZoneIndex), doorZoneIndex);
        static LevelGeneration.LG_Layer GetLayerFromFloor(LevelGeneration.LG_Floor floor, LevelGeneration.LG_LayerType layerType)
        {
            if (floor == null) return null;
            for (int i = 0; i < floor.m_layers.Count; i++)
            {
                LevelGeneration.LG_Layer layer = floor.m_layers[i];
                if (layer.m_type == layerType) return layer;
            }
            return null;
        }
        static LevelGeneration.LG_Zone GetZoneFromLayer(LevelGeneration.LG_Layer layer, GameData.eLocalZoneIndex index)
        {
            if (layer == null) return null;
            // Any exception from the indexer, such as an index the layer has no zone for, becomes
            // null.
            try { return layer.m_zonesByLocalIndex[index]; } catch (Exception _) { return null; }
        }
        /// <summary>
        /// Scans every gate of every area and returns the first Security or WeakSecurity door whose
        /// linked zone has the wanted local index; other door types and failed casts are skipped.
        /// </summary>
        static LevelGeneration.LG_SecurityDoor GetSecurityDoorFromZone(LevelGeneration.LG_Zone zone, GameData.eLocalZoneIndex doorIndex)
        {
            if (zone == null) return null;
            for (int g = 0; g < zone.m_areas.Count; g++) 
            {
                LevelGeneration.LG_Area area = zone.m_areas[g];
                for (int i = 0; i < area.m_gates.Count; i++)
                {
                    LevelGeneration.LG_Gate gate = area.m_gates[i];
                    LevelGeneration.iLG_Door_Core door = gate?.SpawnedDoor;
                    if (door != null && (door.DoorType == LevelGeneration.eLG_DoorType.Security || door.DoorType == LevelGeneration.eLG_DoorType.WeakSecurity))
                    {
                        LevelGeneration.LG_SecurityDoor securityDoor = door.TryCast<LevelGeneration.LG_SecurityDoor>();
                        if (securityDoor != null && securityDoor.LinkedToZoneData.LocalIndex == doorIndex)
                        {
                            return securityDoor;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Picks the interaction from the door's puzzle: a chained puzzle that triggers an alarm
        /// gets Unlock, and one without an alarm gets Open. A door with no locks or no puzzle gets
        /// OpenImmediate. A null door is ignored.
        /// </summary>
        public static void UnlockSecurityDoor(LevelGeneration.LG_SecurityDoor door)
        {
            if(door != null)
            {
                if(door.m_locks != null)
                {
                    LevelGeneration.iLG_Door_Locks doorLocks = door.m_locks;
                    if(doorLocks.ChainedPuzzleToSolve != null)
                    {
                        var puzzleInstance = door.m_locks.ChainedPuzzleToSolve;
                        if (puzzleInstance.Data.TriggerAlarmOnActivate)
                        {
                            door.m_sync.AttemptDoorInteraction(LevelGeneration.eDoorInteractionType.Unlock);
                        }
                        else
                        {
                            door.m_sync.AttemptDoorInteraction(LevelGeneration.eDoorInteractionType.Open);
                        }
                        return;
                    }
                }
                door.m_sync.AttemptDoorInteraction(LevelGeneration.eDoorInteractionType.OpenImmediate);
            }
        }

        #region Unused methods
        public void OnLevelGenerate()
        {
        }
        public void OnLobbyEnter()
        {
        }
        #endregion
        public void OnStopElevatorRide()
        {
            LightControllers.LightControllerBase.InvokeSetup();
        }
        /// <summary>
        /// Intel coroutines start on every machine, so each shows its own text; the door unlock
        /// below runs only on the host. Expeditions not listed fall to default and do nothing.
        /// </summary>
        public void OnLevelEnter()
        {
            switch (GameInfo.CurrentExpedition)
            {
                case CurrentExpedition.A2:
                    Utils.CoroutineHandler.Add(A2ObjectiveStatusText());
                    break;
                case CurrentExpedition.B1:
                    Utils.CoroutineHandler.Add(B1ObjectiveStatusText());
                    break;
                case CurrentExpedition.B2:
                    Utils.CoroutineHandler.Add(B2ObjectiveStatusText());
                    break;
                default:
                    break;
            }

            if (SNet.IsMaster)
            {
                switch (GameInfo.CurrentExpedition)
                {
                    case CurrentExpedition.A2:
                        // A2's Zone_1 door opens once A1's uplink is done; B1 and B2 open the door
                        // at the same position once A2's generator is powered.
                        if (CompletedA1Uplink)
                        {
                            var doorA2Zone21 = GetSecurityDoor(LevelGeneration.LG_LayerType.MainLayer, GameData.eLocalZoneIndex.Zone_1, GameData.eLocalZoneIndex.Zone_0);
                            UnlockSecurityDoor(doorA2Zone21);
                        }
                        break;
                    case CurrentExpedition.B1:
                        if (CompletedA2Generator)
                        {
                            var doorB1Zone21 = GetSecurityDoor(LevelGeneration.LG_LayerType.MainLayer, GameData.eLocalZoneIndex.Zone_1, GameData.eLocalZoneIndex.Zone_0);
                            UnlockSecurityDoor(doorB1Zone21);
                        }
                        break;
                    case CurrentExpedition.B2:
                        if (CompletedA2Generator)
                        {
                            var doorB2Zone21 = GetSecurityDoor(LevelGeneration.LG_LayerType.MainLayer, GameData.eLocalZoneIndex.Zone_1, GameData.eLocalZoneIndex.Zone_0);
                            UnlockSecurityDoor(doorB2Zone21);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Members are numbered from 0, cast to and from the packet ints, and compared with &gt;=.
        /// Their order is therefore part of the saved file and the packet format, so add new
        /// members only at the end.
        /// </summary>
        public enum A1State
        {
            NotCompleted,
            CompletedUplink,
            GotDrugs
        }
        public enum A2State
        {
            NotCompleted,
            PoweredGeneratorCluster
        }
        public enum B1State
        {
            NotCompleted,
            OverclockedFogSystems
        }
        public enum B2State
        {
            NotCompleted,
            GotCells,
            DisabledLockdown
        }
        public enum B3State
        {
            NotCompleted,
            GatheredLogs,
            CompletedBossFight
        }

        /// <summary>
        /// path is JsonIgnore, so Save writes only the five inherited states and Load never changes
        /// path.
        /// </summary>
        public class ProgressionData : RawProgressionData
        {
            [JsonIgnore]
            public string path;

            public void Save()
            {
                File.WriteAllText(path, JsonConvert.SerializeObject(this));
            }

            public void Load()
            {
                RundownExperimentCoreMain.LogInfo("Refreshing progression data");
                // Reads into a temporary object and copies the five states, keeping this instance
                // and its path; a missing file or invalid JSON throws here.
                ProgressionData data = JsonConvert.DeserializeObject<ProgressionData>(File.ReadAllText(path));
                this.a1 = data.a1;
                this.a2 = data.a2;
                this.b1 = data.b1;
                this.b2 = data.b2;
                this.b3 = data.b3;
            }
        }

        public class RawProgressionData
        {
            public A1State a1;
            public A2State a2;
            public B1State b1;
            public B2State b2;
            public B3State b3;

            public RawProgressionData()
            {
                
            }
            /// <summary>
            /// Casts the packet's ints without range checks, so an unknown number becomes an
            /// unnamed enum value rather than an error.
            /// </summary>
            public RawProgressionData(pProgressionData data)
            {
                Console.WriteLine("> Instantiating raw progression data with given data");
                this.a1 = (A1State)data.a1State;
                this.a2 = (A2State)data.a2State;
                this.b1 = (B1State)data.b1State;
                this.b2 = (B2State)data.b2State;
                this.b3 = (B3State)data.b3State;
            }

            /// <summary>
            /// Reverse of the packet constructor. Both callers pass the host's agent, which becomes
            /// the source.
            /// </summary>
            public pProgressionData ToData(PlayerAgent player)
            {
                pProgressionData data = new pProgressionData()
                {
                    a1State = (int)a1,
                    a2State = (int)a2,
                    b1State = (int)b1,
                    b2State = (int)b2,
                    b3State = (int)b3
                };
                data.source.Set(player);
                return data;
            }
        }
    }
}
