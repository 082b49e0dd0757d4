/*
 * Runs a game reactor's post-build setup from outside the reactor. OnBuildDone does four things.
 * It builds the light collection for an objective reactor and points the terminal item and
 * objective text at the spawn zone. It creates the start and mid-objective chained puzzles from
 * the layer's active warden objective. It then switches light groups by objective type. The
 * private setup routine sets m_isWardenObjective and m_lightModeOnLevelStart, the two values the
 * first branch of OnBuildDone reads.
 */
using AIGraph;
using Enemies;
using GameData;
using LevelGeneration;
using System;
using System.Collections.Generic;
using Player;
using SNetwork;
using UnityEngine;

namespace Fendavex.RundownExperiment.CustomObjectives.C1 {
    public class C1Reactor {
		private LG_WardenObjective_Reactor reactor;
        /// <summary>
        /// Round list whose count, when non-zero, replaces the reactor's maximum wave count in
        /// OnBuildDone; with an empty list the existing m_waveCountMax is kept.
        /// </summary>
        private List<C1RoundData> rounds;

        public C1Reactor(LG_WardenObjective_Reactor reactor) {
			this.reactor = reactor;
			this.rounds = new List<C1RoundData>();
		}

		public void OnBuildDone() {

			// The light collection and wave count are set up only for a reactor flagged as the
			// warden objective, with the light mode taken from m_lightModeOnLevelStart.
			if (reactor.m_isWardenObjective) {
				reactor.m_lightCollection = LG_LightCollection.Create(reactor.m_reactorArea.m_courseNode, reactor.m_terminalAlign.position);
				reactor.m_lightCollection.SetMode(reactor.m_lightModeOnLevelStart);
				if (rounds != null && rounds.Count > 0) {
					reactor.m_waveCountMax = rounds.Count;
				}
			}

			if (reactor.SpawnNode != null) {
				if (reactor.m_terminalItem != null) {
					reactor.m_terminalItem.SpawnNode = reactor.SpawnNode;
					// The zone name is written in two formats: underscores for the item's floor
					// location and brackets for the objective's destination text.
					reactor.m_terminalItem.FloorItemLocation = reactor.SpawnNode.m_zone.NavInfo.GetFormattedText(LG_NavInfoFormat.Underscores_And_Capitals);
					WardenObjectiveManager.SetObjectiveTextFragment(reactor.SpawnNode.LayerType, eWardenTextFragment.UnityPlayerDestinationName, reactor.SpawnNode.m_zone.NavInfo.GetFormattedText(LG_NavInfoFormat.Brackets_And_Capitals));
				}
			}


			// A puzzle ID of zero means the objective has no start puzzle, so none is created
			// here.
			if (WardenObjectiveManager.ActiveWardenObjective(reactor.SpawnNode.LayerType).ChainedPuzzleToActive != 0) {
				ChainedPuzzleDataBlock block = ChainedPuzzleDataBlock.GetBlock(WardenObjectiveManager.ActiveWardenObjective(reactor.SpawnNode.LayerType).ChainedPuzzleToActive);
				reactor.m_chainedPuzzleToStartSequence = ChainedPuzzles.ChainedPuzzleManager.CreatePuzzleInstance(block, reactor.SpawnNode.m_area, reactor.m_chainedPuzzleAlign.position, reactor.transform);
				// Solving the start puzzle calls the reactor's own OnInitialPuzzleSolved; the
				// managed delegate is wrapped in the Il2Cpp action type the field expects.
				reactor.m_chainedPuzzleToStartSequence.OnPuzzleSolved = (Il2CppSystem.Action)new Action(reactor.OnInitialPuzzleSolved);
			}
			if (WardenObjectiveManager.ActiveWardenObjective(reactor.SpawnNode.LayerType).ChainedPuzzleMidObjective != 0) {
				ChainedPuzzleDataBlock block2 = ChainedPuzzleDataBlock.GetBlock(WardenObjectiveManager.ActiveWardenObjective(reactor.SpawnNode.LayerType).ChainedPuzzleMidObjective);
				reactor.m_chainedPuzzleMidObjective = ChainedPuzzles.ChainedPuzzleManager.CreatePuzzleInstance(block2, reactor.SpawnNode.m_area, reactor.m_chainedPuzzleAlignMidObjective.position, reactor.transform);
				reactor.m_chainedPuzzleMidObjective.OnPuzzleSolved = (Il2CppSystem.Action)new Action(reactor.OnMidObjectivePuzzleSolved);
			}

			iLG_SpawnedInNodeHandler? spawnHandler = reactor.m_terminal?.GetComponent<iLG_SpawnedInNodeHandler>();
			if (spawnHandler != null) spawnHandler.SpawnNode = reactor.SpawnNode;
			// Startup turns the off-state lights on and the on-state lights off, and Shutdown does
			// the reverse; any other objective type leaves the lights untouched.
			switch (WardenObjectiveManager.ActiveWardenObjective(reactor.SpawnNode.LayerType).Type) {
				case eWardenObjectiveType.Reactor_Startup:
					reactor.SetLightsEnabled(reactor.m_lightsWhenOff, true);
					reactor.SetLightsEnabled(reactor.m_lightsWhenOn, false);
					break;
				case eWardenObjectiveType.Reactor_Shutdown:
					reactor.SetLightsEnabled(reactor.m_lightsWhenOff, false);
					reactor.SetLightsEnabled(reactor.m_lightsWhenOn, true);
					break;
			}
		}

		/// <summary>
		/// Creates the reactor's state replicator, which is destroyed on level reset and sent on
		/// the order-critical channel. It then flags the reactor as the objective and sets its
		/// light mode before GenericObjectiveSetup runs.
		/// </summary>
		private void SetupAsWardenObjective_ReactorStartup() {
			reactor.m_stateReplicator = SNet_StateReplicator<pReactorState, pReactorInteraction>.Create(reactor.TryCast<iSNet_StateReplicatorProvider<pReactorState, pReactorInteraction>>(), SNetwork.eSNetReplicatorLifeTime.DestroyedOnLevelReset, default(pReactorState), SNet_ChannelType.GameOrderCritical);
			reactor.m_isWardenObjective = true;
			reactor.m_lightModeOnLevelStart = WardenObjectiveManager.ActiveWardenObjective(reactor.SpawnNode.LayerType).LightsOnFromBeginning;
			reactor.GenericObjectiveSetup();
		}
	}
}
