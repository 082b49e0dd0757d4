/*
 * Makes a bullet weapon fire faster the longer its trigger is held, by rewriting the archetype's
 * ShotDelay as it fires. Each shot raises a 0–1 progress value, and UpdateShotDelay lerps from the
 * original delay toward half of it, then writes the result back into m_archetypeData. OnWield
 * records the original delay and sets the tuning once per instance, and OnStartFiring recomputes
 * progress from how long firing was stopped. OnUnWield restores the original delay so the faster
 * value does not outlast the wield.
 */
using System;
using UnityEngine;

namespace Fendavex.RundownExperiment.CustomWeapons
{
    public class BWA_IncreasingFireRate : Gear.BulletWeaponArchetype
    {
        /// <summary>
        /// Read from the archetype on every wield; because OnUnWield writes it back, each wield
        /// reads the unaltered value.
        /// </summary>
        private float originalShotDelay;
        private float currentShotDelay = float.NaN;
        private float progress = float.NaN;
        /// <summary>
        /// Delay reached at progress 1; it is set to half the original, so it is the fastest rate.
        /// </summary>
        private float maxShotDelay = float.NaN;
        private float increasePerShot = float.NaN;
        private float decreaseToOriginalTime = float.NaN;
        private bool firing = false;
        private float stopFireTime = 0f;
        private float decreaseTime = 0f;
        private bool setup = false;

        public BWA_IncreasingFireRate(IntPtr value) : base(value)
        {
        }

        public BWA_IncreasingFireRate(GameData.ArchetypeDataBlock data) : base(data)
        {
        }

        public void Override_OnWield()
        {
            originalShotDelay = m_archetypeData.ShotDelay;
            // The setup flag keeps the tuning from the first wield; later wields refresh only
            // originalShotDelay.
            if (!setup)
            {
                maxShotDelay = originalShotDelay * 0.5f;
                progress = 0f;
                currentShotDelay = originalShotDelay;
                // At 0.05 per shot, 20 shots take progress from 0 to 1. Example: with an original
                // delay of 0.2 s, after 10 shots progress is 0.5 and Lerp(0.2, 0.1, 0.5) gives
                // 0.15 s.
                increasePerShot = 0.05f;
                decreaseToOriginalTime = 0f;
                setup = true;
            }
        }

        public void Override_OnUnWield()
        {
            GameData.ArchetypeDataBlock archetypeDataBlock = m_archetypeData;
            archetypeDataBlock.ShotDelay = originalShotDelay;
            m_archetypeData = archetypeDataBlock;
        }

        public void Override_OnStartFiring()
        {
            // decreaseToOriginalTime is only ever 0, so OnStopFiring computes a decreaseTime of 0
            // and every new burst restarts at progress 0.
            if (decreaseTime != 0f)
                progress = Mathf.Clamp01(1f - (Clock.Time - stopFireTime) / decreaseTime);
            else
                progress = 0f;
            UpdateShotDelay();
            firing = true;
            // When audio is not played per shot, one start sound plays per burst and OnStopFiring
            // plays the matching end sound.
            if (!m_weapon.AudioData.TriggerAutoAudioForEachShot)
            {
                m_weapon.TriggerAutoFireStartAudio();
            }
        }

        public void Override_OnStopFiring()
        {
            if (firing)
            {
                stopFireTime = Clock.Time;
                decreaseTime = decreaseToOriginalTime - (1f - progress) * decreaseToOriginalTime;
                firing = false;
                if (!m_weapon.AudioData.TriggerAutoAudioForEachShot)
                {
                    m_weapon.TriggerAutoFireEndAudio();
                }
            }
        }

        public void Override_OnFireShot()
        {
            // Clamp01 holds progress at 1 after 20 shots, so the delay stops at half the original.
            progress = Mathf.Clamp01(progress + increasePerShot);
            UpdateShotDelay();
            m_weapon.Fire(m_firePressed);
            if (m_weapon.AudioData.TriggerAutoAudioForEachShot)
            {
                m_weapon.TriggerAutoFireStartAudio();

            }
        }

        public void Override_OnFireShotEmptyClip()
        {
            m_weapon.TriggerAudio(m_weapon.AudioData.eventClick);
        }

        public void UpdateShotDelay()
        {
            GameData.ArchetypeDataBlock archetypeDataBlock = m_archetypeData;
            currentShotDelay = Mathf.Lerp(originalShotDelay, maxShotDelay, progress);
            archetypeDataBlock.ShotDelay = currentShotDelay;
            m_archetypeData = archetypeDataBlock;
        }

        public bool Override_BurstIsDone()
        {
            // The burst ends when fire is released, and PreFireCheck allows shots only while it is
            // held, so shots continue for as long as fire is held.
            return !m_fireHeld;
        }

        public bool Override_PreFireCheck()
        {
            return m_fireHeld;
        }
    }
}
