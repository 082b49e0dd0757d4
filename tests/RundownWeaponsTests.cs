/*
 * Checks what the rundown's weapons do when the local player fires them at placed enemies and
 * players: damage by distance, glue, revives, chained zaps, noise and detection, and the fire
 * rate's spin-up. Each test builds its targets and guns under one level object, which Dispose
 * destroys. Each test picks a weapon's behaviour by the archetype ID it passes to Gun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agents;
using Enemies;
using GameData;
using Gear;
using Player;
using SNetwork;
using UnityEngine;
using Xunit;

namespace Fendavex.Tests
{
    /// <summary>
    /// The rundown's weapons, fired by the local player from the origin along +z at enemies placed in front.
    /// </summary>
    [Collection(GameCollection.Name)]
    public class RundownWeaponsTests : IDisposable
    {
        /// <summary>
        /// Every placed object and gun is parented here, so destroying this object in Dispose
        /// clears a test's whole scene.
        /// </summary>
        private readonly GameObject level = new("WeaponsLevel");

        private readonly PlayerAgent shooter = PlayerManager.GetLocalPlayerAgent();

        public RundownWeaponsTests()
        {
            // Moves the shared local player agent back to the origin for each test.
            shooter.Position = Vector3.zero;
        }

        public void Dispose() => UnityEngine.Object.Destroy(level);

        /// <summary>
        /// Places a target with a sphere collider of the given radius; with radius 1 at 15 m, its
        /// near surface is at 14 m.
        /// </summary>
        private T Place<T>(Vector3 position, float radius = 2f) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.position = position;
            go.transform.SetParent(level.transform, true);
            go.AddComponent<Collider>().radius = radius;
            return go.AddComponent<T>();
        }

        private T Gun<T>(uint archetypeID) where T : BulletWeapon
        {
            var gun = new GameObject(typeof(T).Name).AddComponent<T>();
            gun.transform.SetParent(level.transform, true);
            // Only persistentID differs between tests; every gun has damage 10, falloff from 10 to
            // 20 m and two pellets per shotgun shot.
            gun.ArchetypeData = new ArchetypeDataBlock { persistentID = archetypeID, Damage = 10f, DamageFalloff = new Vector2(10f, 20f), ShotgunBulletCount = 2 };
            gun.SetupArchetype();
            gun.Owner = shooter;
            gun.FPItemHolder = shooter.FPItemHolder;
            gun.MuzzleAlign = shooter.transform;
            // Ten rounds, so nine left after one shot shows that a shot costs one round.
            gun.m_clip = 10;
            return gun;
        }

        [Fact]
        public void CFoamShotgunDamagesByDistanceAndGluesWhatItHits()
        {
            var enemy = Place<EnemyAgent>(new Vector3(0, 0, 15), 1f);
            Place<ColliderMaterial>(new Vector3(0, 0, 30), 1f);
            var shotgun = Gun<Shotgun>(71);
            // Clearing the shared glue list makes indices in this test point at this test's own
            // shots.
            ProjectileManager.Current.m_glue.Clear();

            shotgun.Fire(true);
            // Two pellets hit at 14 m: 10 damage each, 60 % past the 10 m falloff start.
            Assert.Equal(88f, enemy.Damage.Health, 3);
            // One glue entry per pellet, both on the enemy.
            Assert.Equal(new[] { enemy, enemy }, ProjectileManager.Current.m_glue.Select(g => g.enemy));
            Assert.Equal(9, shotgun.m_clip);

            // With the enemy hidden, the pellets carry on to the wall at 30 m, whose 1 m radius
            // puts the hit at 29 m, and that glue has no enemy.
            enemy.gameObject.SetActive(false);
            shotgun.Fire(true);
            Assert.Equal(new Vector3(0, 0, 29), ProjectileManager.Current.m_glue[^1].position);
            Assert.Null(ProjectileManager.Current.m_glue[^1].enemy);
        }

        [Fact]
        public void ReviveGunRevivesADownedPlayerAndKillsAScout()
        {
            var downed = Place<PlayerAgent>(new Vector3(0, 0, 5));
            downed.Setup(new SNet_Player { NickName = "Downed", Lookup = 3 });
            // Taking its whole max health leaves the player downed for the revive shot.
            downed.Damage.NoAirDamage(downed.Damage.HealthMax);
            var gun = Gun<BulletWeapon>(68);

            gun.Fire(true);
            Assert.True(downed.Alive);
            // The revive brings the player back with 20 health and fires its revive interaction
            // once.
            Assert.Equal(20f, downed.Damage.Health);
            Assert.Equal(1, downed.ReviveInteraction.m_triggered);

            downed.gameObject.SetActive(false);
            // The same gun then kills an enemy marked as a scout at the same spot.
            var scout = Place<EnemyAgent>(new Vector3(0, 0, 5));
            scout.IsScout = true;
            gun.Fire(true);
            Assert.False(scout.Alive);
        }

        [Fact]
        public void ZapGunsChainOverEnemiesInSightOnce()
        {
            // Each gun's first hit is at 8 m; the chain goes on sideways, 4 m at a time.
            EnemyAgent[] Chain() => new[] { 0, 4, 8 }.Select(x => Place<EnemyAgent>(new Vector3(x, 0, 8))).ToArray();

            var enemies = Chain();
            // A spawned agent starts with new weapons.
            SNet_GlobalManager.OnPlayerEvent(SNet.LocalPlayer, SNet_PlayerEvent.PLAYER_AGENT_SPAWNED, SNet_PlayerEventReason.None);
            Gun<BulletWeapon>(69).Fire(true);
            // Three enemies share 100 damage, 20 at most each.
            Assert.All(enemies, e => Assert.Equal(80f, e.Damage.Health, 0));
            // Three packets in total, one per enemy, show that the chain hits no enemy twice.
            Assert.Equal(3, enemies[0].Damage.m_bulletDamagePacket.m_sent.Count + enemies[1].Damage.m_bulletDamagePacket.m_sent.Count + enemies[2].Damage.m_bulletDamagePacket.m_sent.Count);
            foreach (var enemy in enemies)
            {
                enemy.gameObject.SetActive(false);
            }

            // The framework's zap gun (18) works from shotguns only, with a 4 m reach, and gives its owner a boost.
            enemies = Chain();
            // The 4 m steps between the enemies fit this zap's reach, so all three are still hit
            // from a shotgun.
            Gun<Shotgun>(18).Fire(true);
            Assert.All(enemies, e => Assert.Equal(80f, e.Damage.Health, 0));
            // The last applied booster entry is the overdrive effect on the shooter, with the
            // value 3.5.
            Assert.Equal((shooter, BoosterImplants.BoosterEffect.Overdrive_I, 3.5f), BoosterImplants.BoosterImplantManager.m_appliedEffects[^1]);
        }

        [Fact]
        public void HELSniperShotIsQuietUnlessCloseOrStill()
        {
            var sniper = Gun<BulletWeapon>(70);
            var detection = Place<EnemyDetection>(new Vector3(0, 0, 40));
            detection.m_noiseDetectionValue = 2f;
            var targets = new Dictionary<float, AgentTarget>();
            float Detect(float distance, Vector3 position, float delta = 0.1f)
            {
                // Targets are kept per distance, so calls at the same distance reuse one target
                // and see how its position changed since the last call.
                var target = targets.TryGetValue(distance, out var known) ? known : targets[distance] = new AgentTarget { m_agent = shooter, m_distance = distance };
                target.m_position = position;
                detection.DetectOnNoiseDistance_Conditional_AnimatedWindow(target, delta, out float output);
                return output;
            }
            sniper.Fire(true);
            // The sniper marks the shooter with its own noise type instead of the weapon noise.
            Assert.Equal((Agent.NoiseType)10, shooter.Noise);
            // A plain gun's shot keeps the weapon noise, which the game's own detection takes.
            Gun<BulletWeapon>(1).Fire(true);
            Assert.Equal(Agent.NoiseType.Weapon, shooter.Noise);
            // Weapon noise at 30 m returns the detection's own noise value of 2.
            Assert.Equal(2f, Detect(30f, Vector3.zero));
            sniper.Fire(true);
            // At 5 m the sniper shot gives the full 1000.
            Assert.Equal(1000f, Detect(5f, Vector3.zero));
            Assert.Equal(0.95f, Detect(15f, Vector3.zero));
            // Moving the same 15 m target from zero to one raises the output above the still case.
            Assert.Equal(1.1f, Detect(15f, Vector3.one));
            // A longer delta at the same distance gives the full 1000 again.
            Assert.Equal(1000f, Detect(15f, Vector3.zero, 2f));
            Assert.Equal(1.9f, Detect(30f, Vector3.zero), 3);
        }

        [Fact]
        public void GatlingGunSpinsUpOverThirtyShotsAndDownWhenIdle()
        {
            SNet_GlobalManager.OnPlayerEvent(SNet.LocalPlayer, SNet_PlayerEvent.PLAYER_AGENT_SPAWNED, SNet_PlayerEventReason.None);
            var gatling = Gun<BulletWeapon>(21);
            var delays = new List<float>();
            // 31 shots give indices 0 to 30, one frame apart, so the last shot is at full spin.
            for (int i = 0; i < 31; i++)
            {
                gatling.Fire(true);
                delays.Add(gatling.ArchetypeData.ShotDelay);
                GameBoot.Frames(1);
            }
            Assert.Equal(0.210f, delays[0], 3);
            // The delay falls evenly from 0.210 to 0.095 over 30 shots, or 0.115 / 30 per shot, so
            // shot 15 is 0.210 − 0.0575 = 0.1525.
            Assert.Equal(0.1525f, delays[15], 3);
            Assert.Equal(0.095f, delays[30], 3);
            // The spun-up delay is also in the archetype's own data block, not only in the gun's
            // ArchetypeData.
            Assert.Equal(0.095f, gatling.m_archeType.m_archetypeData.ShotDelay, 3);

            // 0.45 s idle: 0.25 s past the grace time takes 10 shots off.
            GameBoot.Frames(27);
            gatling.Fire(true);
            // Ten shots back from 30 is shot 20: 0.210 − 0.115 × 20 / 30 ≈ 0.1333.
            Assert.Equal(0.1333f, gatling.ArchetypeData.ShotDelay, 3);
        }
    }
}
