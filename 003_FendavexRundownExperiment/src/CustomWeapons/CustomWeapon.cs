/*
 * Registers custom weapon behaviors and dispatches fire calls to them through Harmony patches on
 * the Fire methods of local and synced bullet weapons and shotguns. Each CustomWeapon carries a
 * persistent ID. On every patched call, the manager reads the weapon's archetype persistentID and
 * runs the matching handler. Prefix hooks return the handler's result, and postfix hooks call its
 * Fire or SyncFire afterwards. Initialize fills the handler list once, and OnLobbyEnter lets every
 * handler reset its state.
 */
using Agents;
using FX_EffectSystem;
using Gear;
using GameData;
using HarmonyLib;
using Player;
using System.Collections.Generic;
using UnityEngine;

namespace Fendavex.RundownExperiment.CustomWeapons {
    public abstract class CustomWeapon {
		/// <summary>
		/// Matched against a weapon's ArchetypeData.persistentID to decide which handler runs.
		/// </summary>
		private readonly uint persistentID;

		public uint PersistentID { get => persistentID; }

		public CustomWeapon(uint persistentID) {
			this.persistentID = persistentID;
		}

		/// <summary>
		/// Returning false from a prefix makes Harmony skip the game's Fire, while the default true
		/// keeps it; the postfix still runs either way.
		/// </summary>
		public virtual bool FirePrefix(BulletWeapon weaponInstance) => true;

		public virtual void Fire(BulletWeapon weaponInstance) { }

		public virtual bool SyncFirePrefix(BulletWeapon weaponInstance) => true;

		public virtual void SyncFire(BulletWeapon weaponInstance) { }

		public virtual void OnLobbyEnter() { }
	}

	public static class CustomWeaponManager {
		/// <summary>
		/// Searched front to back, and the first matching ID wins, so a later handler with a
		/// duplicate ID never runs.
		/// </summary>
		private static List<CustomWeapon> weapons = new List<CustomWeapon>();
		private static bool initialized = false;

		[HarmonyPatch(typeof(BulletWeapon), nameof(BulletWeapon.Fire))]
		public static class BulletFireHook {
			public static void Postfix(BulletWeapon __instance) { OnWeaponFirePostfix(__instance); }
			public static bool Prefix(BulletWeapon __instance) { return OnWeaponFirePrefix(__instance); }
		}

		/// <summary>
		/// Shotgun and the synced classes each get their own patch. The shotgun patches forward to
		/// the bullet-weapon hooks, so every weapon class shares one dispatch.
		/// </summary>
		[HarmonyPatch(typeof(Shotgun), nameof(Shotgun.Fire))]
		public static class ShotgunFireHook {
			public static void Postfix(Shotgun __instance) => BulletFireHook.Postfix(__instance);
			public static bool Prefix(Shotgun __instance) => BulletFireHook.Prefix(__instance);
		}

		[HarmonyPatch(typeof(BulletWeaponSynced), nameof(BulletWeapon.Fire))]
		public static class SyncBulletFireHook {
			public static void Postfix(BulletWeaponSynced __instance) { OnSyncWeaponFirePostfix(__instance); }
			public static bool Prefix(BulletWeaponSynced __instance) { return OnSyncWeaponFirePrefix(__instance); }
		}

		[HarmonyPatch(typeof(ShotgunSynced), nameof(Shotgun.Fire))]
		public static class SyncShotgunFireHook {
			public static void Postfix(ShotgunSynced __instance) => SyncBulletFireHook.Postfix(__instance);
			public static bool Prefix(ShotgunSynced __instance) => SyncBulletFireHook.Prefix(__instance);
		}

		/// <summary>
		/// Guarded by initialized, so repeated calls never add handlers twice; registers the IDs
		/// 71, 68, 69 and 70.
		/// </summary>
		public static void Initialize() {
			if (!initialized) {
				RundownExperimentCoreMain.LogDebug("Initializing custom weapons");
				weapons.Add(new CFoamShotgun());
				RundownExperimentCoreMain.LogDebug("Initialized cfoam shotgun");
				weapons.Add(new ReviveGun());
				RundownExperimentCoreMain.LogDebug("Initialized revive gun");
				weapons.Add(new ZapGun());
				RundownExperimentCoreMain.LogDebug("Initialized Zap gun");
				weapons.Add(new HELSniper());
				RundownExperimentCoreMain.LogDebug("Initialized HEL Sniper");
				initialized = true;
			}
		}

		private static void OnWeaponFirePostfix(BulletWeapon weaponInstance) {
			if (weaponInstance != null) {
				uint persistentId = weaponInstance.ArchetypeData.persistentID;
				for (int i = 0; i < weapons.Count; i++) {
					CustomWeapon weapon = weapons[i];
					if (weapon.PersistentID == persistentId) {
						weapon.Fire(weaponInstance);
						break;
					}
				}
			}
		}

		/// <summary>
		/// A null weapon, or an ID with no handler, returns true and lets the original Fire run.
		/// </summary>
		private static bool OnWeaponFirePrefix(BulletWeapon weaponInstance) {
			if (weaponInstance != null) {
				uint persistentId = weaponInstance.ArchetypeData.persistentID;
				for (int i = 0; i < weapons.Count; i++) {
					CustomWeapon weapon = weapons[i];
					if (weapon.PersistentID == persistentId) {
						return weapon.FirePrefix(weaponInstance);
					}
				}
			}
			return true;
		}

		private static void OnSyncWeaponFirePostfix(BulletWeapon weaponInstance) {
			if (weaponInstance != null) {
				uint persistentId = weaponInstance.ArchetypeData.persistentID;
				for (int i = 0; i < weapons.Count; i++) {
					CustomWeapon weapon = weapons[i];
					if (weapon.PersistentID == persistentId) {
						weapon.SyncFire(weaponInstance);
						break;
					}
				}
			}
		}

		private static bool OnSyncWeaponFirePrefix(BulletWeapon weaponInstance) {
			if (weaponInstance != null) {
				uint persistentId = weaponInstance.ArchetypeData.persistentID;
				for (int i = 0; i < weapons.Count; i++) {
					CustomWeapon weapon = weapons[i];
					if (weapon.PersistentID == persistentId) {
						return weapon.SyncFirePrefix(weaponInstance);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Forwards to every registered handler, for example the one that clears HELSniper's firing
		/// list.
		/// </summary>
		public static void OnLobbyEnter() {
			for (int i = 0; i < weapons.Count; i++) weapons[i].OnLobbyEnter();
		}
	}
}
