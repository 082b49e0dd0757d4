/*
 * Gives shots from the weapon with persistent ID 70 a custom noise value. While a player's fire
 * call runs, their GlobalID sits in a shared list. A prefix on the PlayerAgent.Noise setter
 * rewrites Weapon noise to value 10 for the players in that list. A second prefix replaces enemy
 * noise detection with distance bands for any agent carrying that value.
 */
using Agents;
using Enemies;
using Gear;
using GameData;
using HarmonyLib;
using Player;
using SNetwork;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fendavex.RundownExperiment.CustomWeapons {
	public class HELSniper : CustomWeapon {
		/// <summary>
		/// The list may hold a GlobalID more than once, and Remove drops one occurrence per postfix
		/// call.
		/// </summary>
		private static List<ushort> firingPlayers = new List<ushort>();
		
		public HELSniper() : base(70) {
			
		}

		[HarmonyPatch(typeof(PlayerAgent), nameof(PlayerAgent.Noise), MethodType.Setter)]
		private static class SetNoiseHook {
			/// <summary>
			/// Only Weapon noise is rewritten, and only for owners who are currently inside their
			/// fire call.
			/// </summary>
			public static void Prefix(Agent __instance, ref Agent.NoiseType value) {
				if (value == Agent.NoiseType.Weapon) {
					if (firingPlayers.Contains(__instance.GlobalID)) {
						value = (Agent.NoiseType)10;
						return;
					}
				}
			}
		}
		
		[HarmonyPatch(typeof(EnemyDetection), nameof(EnemyDetection.DetectOnNoiseDistance_Conditional_AnimatedWindow))]
		private static class DetectionHook {
			/// <summary>
			/// Replaces detection only for agents with noise 10. Under 10 units, output jumps to
			/// 1000. From 10 to 20 units a window tracks the target: more than 2 s in total gives
			/// 1000, moving more than 0.25 from the window start gives 1.1, and anything else gives
			/// 0.95. Farther away, output is 95% of m_noiseDetectionValue. A target at 15 units
			/// standing still reads 0.95 until 2 s pass.
			/// </summary>
			public static bool Prefix(EnemyDetection __instance, AgentTarget agentTarget, float delta, ref float output) {
				if ((Agent.NoiseType)10 == agentTarget.m_agent.Noise) {

					if (agentTarget.m_distance < 10f) {
						output = 1000f;
						return false;
					}

					if (agentTarget.m_distance < 20f) {
						if (!agentTarget.m_noiseDetectWindowOpen) {
							agentTarget.m_noiseDetectWindowEdgeReq = 0.25f;
							agentTarget.m_noiseDetectWindowOpen = true;
							agentTarget.m_noiseDetectWindowPosition = agentTarget.m_position;
							agentTarget.m_noiseDetectWindowTimeTotal = 0f;
							agentTarget.m_noiseDetectWindow_NoiseType = (Agent.NoiseType)8;
						}
						if (agentTarget.m_noiseDetectWindowOpen) {
							agentTarget.m_noiseDetectWindowTimeTotal += delta;
							if (agentTarget.m_noiseDetectWindowTimeTotal > 2f) {
								output = 1000f;
								return false;
							}
							if ((agentTarget.m_noiseDetectWindowPosition - agentTarget.m_position).magnitude > agentTarget.m_noiseDetectWindowEdgeReq) {
								output = 1.1f;
								return false;
							}
							output = 0.95f;
							return false;
						}
					}
					output = __instance.m_noiseDetectionValue * 0.95f;
					return false;
				}

				// Other noise types let the game's own method run.
				output = 0;
				return true;

			}
		}

		public override bool FirePrefix(BulletWeapon weaponInstance) {
			firingPlayers.Add(weaponInstance.Owner.GlobalID);
			return true;
		}

        public override void Fire(BulletWeapon weaponInstance) {
			firingPlayers.Remove(weaponInstance.Owner.GlobalID);
		}

        public override bool SyncFirePrefix(BulletWeapon weaponInstance) {
			firingPlayers.Add(weaponInstance.Owner.GlobalID);
            return true;
        }

        public override void SyncFire(BulletWeapon weaponInstance) {
			firingPlayers.Remove(weaponInstance.Owner.GlobalID);
		}

        public override void OnLobbyEnter() {
			firingPlayers.Clear();
		}
    }
}
