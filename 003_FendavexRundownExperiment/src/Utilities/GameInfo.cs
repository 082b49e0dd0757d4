namespace Fendavex.RundownExperiment.Utilities
{
	using System;
	using UnityEngine;
	using GameData;
	using LevelGeneration;
	using SNetwork;
	using System.Collections.Generic;

	/// <summary>
	/// Information about the current game state.
	/// </summary>
	public static class GameInfo
	{
		/// <summary>
		/// Current game state.
		/// </summary>
		private static GameState currentState = GameState.Inactive;
		/// <summary>
		/// Current game state. Setting a different value raises the exit event
		/// of the old state and then the enter event of the new state.
		/// </summary>
		public static GameState CurrentState
		{
			get => currentState;
			set
			{
				// Assigning the current state again does nothing, and no events fire. A value
				// without a case below raises no event but is still stored.
				if (currentState != value)
				{
					// Exit event.
					switch (currentState)
					{
						case GameState.Inactive:
							OnInactiveExit?.Invoke();
							break;
						case GameState.Startup:
							OnStartupExit?.Invoke();
							break;
						case GameState.Offline:
							OnOfflineExit?.Invoke();
							break;
						case GameState.FakeLobby:
							OnFakeLobbyExit?.Invoke();
							break;
						case GameState.NoLobby:
							OnNoLobbyExit?.Invoke();
							break;
						case GameState.Lobby:
							OnLobbyExit?.Invoke();
							break;
						case GameState.Generating:
							OnGeneratingExit?.Invoke();
							break;
						case GameState.ReadyToStopElevatorRide:
							OnReadyToStopElevatorRideExit?.Invoke();
							break;
						case GameState.StopElevatorRide:
							OnStopElevatorRideExit?.Invoke();
							break;
						case GameState.ReadyToStartLevel:
							OnReadyToStartLevelExit?.Invoke();
							break;
						case GameState.InLevel:
							OnInLevelExit?.Invoke();
							break;
						case GameState.AfterLevel:
							OnAfterLevelExit?.Invoke();
							break;
						case GameState.Slim:
							OnSlimExit?.Invoke();
							break;
						case GameState.CaptureRecall:
							OnCaptureRecallExit?.Invoke();
							break;
						case GameState.ExpeditionSuccess:
							OnExpeditionSuccessExit?.Invoke();
							break;
						case GameState.ExpeditionFail:
							OnExpeditionFailExit?.Invoke();
							break;
						case GameState.ExpeditionAbort:
							OnExpeditionAbortExit?.Invoke();
							break;
					}

					// Stored after the exit event and before the enter event, so exit handlers read
					// the old state through CurrentState and enter handlers the new one. A handler
					// that sets CurrentState itself runs a nested transition from the new state,
					// and its result stands.
					currentState = value;

					// Enter event.
					switch (value)
					{
						case GameState.Inactive:
							OnInactiveEnter?.Invoke();
							break;
						case GameState.Startup:
							OnStartupEnter?.Invoke();
							break;
						case GameState.Offline:
							OnOfflineEnter?.Invoke();
							break;
						case GameState.FakeLobby:
							OnFakeLobbyEnter?.Invoke();
							break;
						case GameState.NoLobby:
							OnNoLobbyEnter?.Invoke();
							break;
						case GameState.Lobby:
							OnLobbyEnter?.Invoke();
							break;
						case GameState.Generating:
							OnGeneratingEnter?.Invoke();
							break;
						case GameState.ReadyToStopElevatorRide:
							OnReadyToStopElevatorRideEnter?.Invoke();
							break;
						case GameState.StopElevatorRide:
							OnStopElevatorRideEnter?.Invoke();
							break;
						case GameState.ReadyToStartLevel:
							OnReadyToStartLevelEnter?.Invoke();
							break;
						case GameState.InLevel:
							OnInLevelEnter?.Invoke();
							break;
						case GameState.AfterLevel:
							OnAfterLevelEnter?.Invoke();
							break;
						case GameState.Slim:
							OnSlimEnter?.Invoke();
							break;
						case GameState.CaptureRecall:
							OnCaptureRecallEnter?.Invoke();
							break;
						case GameState.ExpeditionSuccess:
							OnExpeditionSuccessEnter?.Invoke();
							break;
						case GameState.ExpeditionFail:
							OnExpeditionFailEnter?.Invoke();
							break;
						case GameState.ExpeditionAbort:
							OnExpeditionAbortEnter?.Invoke();
							break;
					}
				}
			}
		}
		/// <summary>
		/// Whether an expedition has been started.
		/// </summary>
		public static bool InLevel => RundownManager.ExpeditionIsStarted;
		/// <summary>
		/// Raised when entering the Startup state.
		/// </summary>
		public static event Action OnStartupEnter;
		/// <summary>
		/// Raised when leaving the Startup state.
		/// </summary>
		public static event Action OnStartupExit;
		/// <summary>
		/// Raised when entering the Inactive state.
		/// </summary>
		public static event Action OnInactiveEnter;
		/// <summary>
		/// Raised when leaving the Inactive state.
		/// </summary>
		public static event Action OnInactiveExit;
		/// <summary>
		/// Raised when entering the Offline state.
		/// </summary>
		public static event Action OnOfflineEnter;
		/// <summary>
		/// Raised when leaving the Offline state.
		/// </summary>
		public static event Action OnOfflineExit;
		/// <summary>
		/// Raised when entering the FakeLobby state.
		/// </summary>
		public static event Action OnFakeLobbyEnter;
		/// <summary>
		/// Raised when leaving the FakeLobby state.
		/// </summary>
		public static event Action OnFakeLobbyExit;
		/// <summary>
		/// Raised when entering the NoLobby state.
		/// </summary>
		public static event Action OnNoLobbyEnter;
		/// <summary>
		/// Raised when leaving the NoLobby state.
		/// </summary>
		public static event Action OnNoLobbyExit;
		/// <summary>
		/// Raised when entering the Lobby state.
		/// </summary>
		public static event Action OnLobbyEnter;
		/// <summary>
		/// Raised when leaving the Lobby state.
		/// </summary>
		public static event Action OnLobbyExit;
		/// <summary>
		/// Raised when entering the Generating state.
		/// </summary>
		public static event Action OnGeneratingEnter;
		/// <summary>
		/// Raised when leaving the Generating state.
		/// </summary>
		public static event Action OnGeneratingExit;
		/// <summary>
		/// Raised when entering the ReadyToStopElevatorRide state.
		/// </summary>
		public static event Action OnReadyToStopElevatorRideEnter;
		/// <summary>
		/// Raised when leaving the ReadyToStopElevatorRide state.
		/// </summary>
		public static event Action OnReadyToStopElevatorRideExit;
		/// <summary>
		/// Raised when entering the StopElevatorRide state.
		/// </summary>
		public static event Action OnStopElevatorRideEnter;
		/// <summary>
		/// Raised when leaving the StopElevatorRide state.
		/// </summary>
		public static event Action OnStopElevatorRideExit;
		/// <summary>
		/// Raised when entering the ReadyToStartLevel state.
		/// </summary>
		public static event Action OnReadyToStartLevelEnter;
		/// <summary>
		/// Raised when leaving the ReadyToStartLevel state.
		/// </summary>
		public static event Action OnReadyToStartLevelExit;
		/// <summary>
		/// Raised when entering the InLevel state.
		/// </summary>
		public static event Action OnInLevelEnter;
		/// <summary>
		/// Raised when leaving the InLevel state.
		/// </summary>
		public static event Action OnInLevelExit;
		/// <summary>
		/// Raised when entering the AfterLevel state.
		/// </summary>
		public static event Action OnAfterLevelEnter;
		/// <summary>
		/// Raised when leaving the AfterLevel state.
		/// </summary>
		public static event Action OnAfterLevelExit;
		/// <summary>
		/// Raised when entering the Slim state.
		/// </summary>
		public static event Action OnSlimEnter;
		/// <summary>
		/// Raised when leaving the Slim state.
		/// </summary>
		public static event Action OnSlimExit;
		/// <summary>
		/// Raised when entering the CaptureRecall state.
		/// </summary>
		public static event Action OnCaptureRecallEnter;
		/// <summary>
		/// Raised when leaving the CaptureRecall state.
		/// </summary>
		public static event Action OnCaptureRecallExit;
		/// <summary>
		/// Raised when entering the ExpeditionSuccess state.
		/// </summary>
		public static event Action OnExpeditionSuccessEnter;
		/// <summary>
		/// Raised when leaving the ExpeditionSuccess state.
		/// </summary>
		public static event Action OnExpeditionSuccessExit;
		/// <summary>
		/// Raised when entering the ExpeditionFail state.
		/// </summary>
		public static event Action OnExpeditionFailEnter;
		/// <summary>
		/// Raised when leaving the ExpeditionFail state.
		/// </summary>
		public static event Action OnExpeditionFailExit;
		/// <summary>
		/// Raised when entering the ExpeditionAbort state.
		/// </summary>
		public static event Action OnExpeditionAbortEnter;
		/// <summary>
		/// Raised when leaving the ExpeditionAbort state.
		/// </summary>
		public static event Action OnExpeditionAbortExit;

		/// <summary>
		/// Gets all terminals in a specific layer, zone and area.
		/// </summary>
		public static List<LG_ComputerTerminal> GetTerminals(LG_LayerType layerType, eLocalZoneIndex zoneIndex, string areaName) => GetTerminalsInArea(GetAreaFromZone(GetZoneFromLayer(GetLayerFromFloor(Builder.CurrentFloor, layerType), zoneIndex), areaName));
		/// <summary>
		/// Gets all terminals in a specific layer and zone.
		/// </summary>
		public static List<LG_ComputerTerminal> GetTerminals(LG_LayerType layerType, eLocalZoneIndex zoneIndex) => GetTerminalsInZone(GetZoneFromLayer(GetLayerFromFloor(Builder.CurrentFloor, layerType), zoneIndex));
		/// <summary>
		/// Gets all terminals in a specific layer.
		/// </summary>
		public static List<LG_ComputerTerminal> GetTerminals(LG_LayerType layerType) => GetTerminalsInLayer(GetLayerFromFloor(Builder.CurrentFloor, layerType));
		/// <summary>
		/// Gets all terminals in the level.
		/// </summary>
		public static List<LG_ComputerTerminal> GetTerminals()
		{
			var result = new List<LG_ComputerTerminal>();
			var floor = Builder.CurrentFloor;
			// Layers are visited in floor order and zones in layer order, so results come grouped
			// by layer, then by zone.
			for (int i = 0; i < floor.m_layers.Count; i++)
			{
				result.AddRange(GetTerminalsInLayer(floor.m_layers[i]));
			}
			return result;
		}
		/// <summary>
		/// Gets all terminals in a layer.
		/// </summary>
		public static List<LG_ComputerTerminal> GetTerminalsInLayer(LG_Layer layer)
		{
			var result = new List<LG_ComputerTerminal>();
			if (layer == null) return result;
			for (int i = 0; i < layer.m_zones.Count; i++)
			{
				result.AddRange(GetTerminalsInZone(layer.m_zones[i]));
			}
			return result;
		}
		/// <summary>
		/// Gets all terminals in a zone.
		/// </summary>
		public static List<LG_ComputerTerminal> GetTerminalsInZone(LG_Zone zone)
		{
			var result = new List<LG_ComputerTerminal>();
			if (zone == null) return result;
			// A zone whose spawned-terminal list is null contributes nothing, and null entries in
			// the list are skipped.
			if (zone.TerminalsSpawnedInZone != null)
			{
				for (int i = 0; i < zone.TerminalsSpawnedInZone.Count; i++)
				{
					var terminal = zone.TerminalsSpawnedInZone[i];
					if (terminal != null)
					{
						result.Add(terminal);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Gets all terminals in the area.
		/// </summary>
		public static List<LG_ComputerTerminal> GetTerminalsInArea(LG_Area area)
		{
			var result = new List<LG_ComputerTerminal>();
			if (area == null) return result;
			// Terminals are taken from the area's zone and kept only when their spawn node lies in
			// this exact area instance.
			var zone = area.m_zone;
			if (zone.TerminalsSpawnedInZone != null)
			{
				for (int i = 0; i < zone.TerminalsSpawnedInZone.Count; i++)
				{
					var terminal = zone.TerminalsSpawnedInZone[i];
					if (terminal != null && terminal.SpawnNode.m_area == area)
					{
						result.Add(terminal);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Unlocks the security door leading into a zone, built from the given zone.
		/// </summary>
		public static void UnlockSecurityDoor(LG_LayerType layerType, eLocalZoneIndex doorZoneIndex, eLocalZoneIndex buildFromZoneIndex) => UnlockSecurityDoor(GetSecurityDoor(layerType, doorZoneIndex, buildFromZoneIndex));
		/// <summary>
		/// Opens the security door leading into a zone, built from the given zone.
		/// </summary>
		public static void OpenSecurityDoor(LG_LayerType layerType, eLocalZoneIndex doorZoneIndex, eLocalZoneIndex buildFromZoneIndex)
		{
			var door = GetSecurityDoor(layerType, doorZoneIndex, buildFromZoneIndex);
			// Nothing happens when the layer, the build-from zone or the door cannot be found.
			if (door != null)
			{
				door.m_sync.AttemptDoorInteraction(eDoorInteractionType.Open);
			}
		}
		/// <summary>
		/// Gets the security door leading into a zone, looking up the zone it is built from in the level layout.
		/// </summary>
		public static LG_SecurityDoor GetSecurityDoor(LG_LayerType layerType, eLocalZoneIndex doorZoneIndex)
		{
			// Only the main, secondary and third layers get a layout block; other layer types
			// leave this null.
			LevelLayoutDataBlock layoutData = null;
			switch (layerType)
			{
				case LG_LayerType.MainLayer:
					layoutData = GameDataBlockBase<LevelLayoutDataBlock>.GetBlock(RundownManager.ActiveExpedition.LevelLayoutData);
					break;
				case LG_LayerType.SecondaryLayer:
					layoutData = GameDataBlockBase<LevelLayoutDataBlock>.GetBlock(RundownManager.ActiveExpedition.SecondaryLayout);
					break;
				case LG_LayerType.ThirdLayer:
					layoutData = GameDataBlockBase<LevelLayoutDataBlock>.GetBlock(RundownManager.ActiveExpedition.ThirdLayout);
					break;
				default:
					break;
			}
			
			// Used when no layout block is found or no zone in it has doorZoneIndex. Otherwise the
			// first matching zone wins.
			eLocalZoneIndex buildFromZoneIndex = eLocalZoneIndex.Zone_0;
			if (layoutData != null)
			{
				foreach (var zoneData in layoutData.Zones)
				{
					if (zoneData.LocalIndex == doorZoneIndex)
					{
						buildFromZoneIndex = zoneData.BuildFromLocalIndex;
						break;
					}
				}
			}
			// The door is searched for in the build-from zone and matched by the zone it leads
			// into.
			return GetSecurityDoor(layerType, doorZoneIndex, buildFromZoneIndex);
		}
		/// <summary>
		/// Gets the security door leading into a zone, built from the given zone.
		/// </summary>
		public static LG_SecurityDoor GetSecurityDoor(LG_LayerType layerType, eLocalZoneIndex doorZoneIndex, eLocalZoneIndex buildFromZoneIndex) => GetSecurityDoorFromZone(GetZoneFromLayer(GetLayerFromFloor(Builder.CurrentFloor, layerType), buildFromZoneIndex), doorZoneIndex);

		/// <summary>
		/// Gets a layer from the <see cref="LG_Floor"/> with the <see cref="LG_LayerType">layer type</see>.
		/// </summary>
		public static LG_Layer GetLayerFromFloor(LG_Floor floor, LG_LayerType layerType)
		{
			// A null floor, or a floor with no layer of this type, gives null. Otherwise the first
			// matching layer is returned.
			if (floor == null) return null;

			for (int i = 0; i < floor.m_layers.Count; ++i)
			{
				LG_Layer layer = floor.m_layers[i];
				if (layer.m_type == layerType)
					return layer;
			}
			return null;
		}

		/// <summary>
		/// Gets a <see cref="LG_Zone"/> from the <see cref="LG_Layer"/> with the <see cref="eLocalZoneIndex">zone index</see>.
		/// </summary>
		public static LG_Zone GetZoneFromLayer(LG_Layer layer, eLocalZoneIndex index)
		{
			if (layer == null) return null;
			// Any exception from the index lookup, such as a missing zone index, is turned into
			// null.
			try
			{
				return layer.m_zonesByLocalIndex[index];
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Gets a <see cref="LG_Area"/> from the <see cref="LG_Zone"/> with area name.
		/// </summary>
		/// <param name="areaName">Can be a letter like 'A' or a numeral like '_00'</param>
		public static LG_Area GetAreaFromZone(LG_Zone zone, string areaName)
		{
			if (zone == null) return null;
			for (int i = 0; i < zone.m_areas.Count; ++i)
			{
				LG_Area area = zone.m_areas[i];
				// The comparison ignores case, so "a" matches "A". A null areaName matches only an
				// area whose suffix is null.
				if (area.m_navInfo.Suffix?.ToLower() == areaName?.ToLower())
				{
					return area;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets a <see cref="LG_SecurityDoor"/> from <see cref="LG_Zone"/> at <see cref="eLocalZoneIndex">local zone index</see>.
		/// </summary>
		public static LG_SecurityDoor GetSecurityDoorFromZone(LG_Zone zone, eLocalZoneIndex doorIndex)
		{
			// Returns the first security or checkpoint door, in area then gate order, whose linked
			// zone has doorIndex, or null if there is none.
			if (zone == null) return null;
			for (int i = 0; i < zone.m_areas.Count; ++i)
			{
				LG_Area area = zone.m_areas[i];
				for (int k = 0; k < area.m_gates.Count; ++k)
				{
					LG_Gate gate = area.m_gates[k];
					iLG_Door_Core door = gate?.SpawnedDoor;
					if (door != null && (door.DoorType == eLG_DoorType.SecurityDoor || door.DoorType == eLG_DoorType.CheckpointDoor))
					{
						// TryCast gives null when the door core is not an LG_SecurityDoor, and
						// that door is skipped.
						LG_SecurityDoor other = door.TryCast<LG_SecurityDoor>();
						if (other != null && other.LinkedToZoneData.LocalIndex == doorIndex)
						{
							return other;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// A null door and a door in status Closed_LockedWithoutKeyWithDisplay are left untouched.
		/// A chained puzzle that triggers an alarm is activated; one without an alarm gets a direct
		/// Unlock interaction instead.
		/// </summary>
		public static void UnlockSecurityDoor(LG_SecurityDoor door)
		{
			if (door != null && door.m_sync.GetCurrentSyncState().status != eDoorStatus.Closed_LockedWithoutKeyWithDisplay)
			{
				var locks = door.m_locks;
				if (locks != null)
				{
					var chainedPuzzleInstance = locks.ChainedPuzzleToSolve;
					if (chainedPuzzleInstance != null)
					{
						if (chainedPuzzleInstance.Data.TriggerAlarmOnActivate)
						{
							door.m_sync.AttemptDoorInteraction(eDoorInteractionType.ActivateChainedPuzzle);
						}
						else
						{
							door.m_sync.AttemptDoorInteraction(eDoorInteractionType.Unlock);
						}
						// Returning here keeps a door with a puzzle from also getting the detonate
						// interaction below.
						return;
					}
				}
				
				// Reached only when the door has no locks object or no chained puzzle to solve.
				door.m_sync.AttemptDoorInteraction(eDoorInteractionType.WeakDetonate);
			}
		}
	}
}
