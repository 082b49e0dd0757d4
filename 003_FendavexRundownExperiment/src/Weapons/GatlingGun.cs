/*
 * Custom weapon whose shot delay depends on consecutive shots. PostFire raises a shot counter up
 * to shotsToReachMax. Each Fire first lets that counter decay if there has been a pause, then
 * writes the interpolated ShotDelay back into the weapon's archetype data.
 */
using UnityEngine;

namespace Fendavex.RundownExperiment.Weapons
{
    public class GatlingGun : CustomWeapon
    {
        public struct Config
        {
            public float minShotDelay;
            public float maxShotDelay;
            public int shotsToReachMax;
            public float shotDecrementDelay;
            public float shotDecrementSpeed;
        }

        Config m_config;
        int m_currentShots;
        float m_fireTime;

        public GatlingGun(PlayerWeaponInventory inventory, Gear.BulletWeapon weapon) : base(inventory, weapon)
        {
            m_config = new Config
            {
                minShotDelay = 0.210f,
                maxShotDelay = 0.095f,
                shotsToReachMax = 30,
                shotDecrementDelay = 0.200f,
                shotDecrementSpeed = 0.025f,
            };
        }

        public void UpdateFireSpeed()
        {
            float currentTime = Time.time;
            float timeDif = currentTime - m_fireTime;
            float normalTimeDif = timeDif - m_config.shotDecrementDelay;
            if (normalTimeDif > 0f)
            {
                // After a 0.2 s grace period, one shot is removed for every full 0.025 s. For
                // example, 0.3 s since the last shot leaves 0.1 s, so 4 shots are removed. The
                // result is clamped to the range 0 to 30.
                int fireRateDecrementValue = (int)(normalTimeDif / m_config.shotDecrementSpeed);
                m_currentShots = Mathf.Clamp(m_currentShots - fireRateDecrementValue, 0, m_config.shotsToReachMax);
            }

            var archeData = BaseWeapon.ArchetypeData;
            // Interpolates from minShotDelay at 0 shots to maxShotDelay at full count. With 15 of
            // 30 shots, the delay is 0.210 + (0.095 − 0.210) × 0.5 = 0.1525.
            archeData.ShotDelay = Mathf.Lerp(m_config.minShotDelay, m_config.maxShotDelay, (float)m_currentShots / m_config.shotsToReachMax);

            BaseWeapon.ArchetypeData = archeData;
            // The delay is written both to the weapon and to its archetype object, then the audio
            // parameter is refreshed.
            BaseWeapon.m_archeType.m_archetypeData = archeData;
            BaseWeapon.UpdateRTPCForDelay();
        }

        public override bool Fire(bool resetRecoilSimilarity = true)
        {
            UpdateFireSpeed();
            // Set after the update, so the next decay is measured from this shot. On the first
            // call the stored time is 0, which decays the count to 0.
            m_fireTime = Time.time;
            return true;
        }

        public override void PostFire(bool resetRecoilSimilarity = true)
        {
            if (m_currentShots < m_config.shotsToReachMax)
                m_currentShots++;
        }
    }
}
