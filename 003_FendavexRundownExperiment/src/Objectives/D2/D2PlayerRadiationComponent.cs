/*
 * Once Setup has run, accumulates radiation on the local player over time and shows it as a
 * coloured readout and progress timer on the interaction layer. Each physics step adds infection
 * when the stored value passes 150. When the displayed value exceeds 300, the player is killed and
 * the readout hidden. For the first 30 minutes the displayed value is 75% of the stored one; after
 * that the full value is shown along with a one-time notice.
 */
using System;
using CustomLevelProgression;
using Fendavex.RundownExperiment.IL2CPP;
using Fendavex.RundownExperiment.Utilities;
using Fendavex.RundownExperiment.Utilities.Units;
using UnityEngine;

namespace Fendavex.RundownExperiment.Objectives.D2
{
    public class D2PlayerRadiationComponent : Il2CppBehaviour
    {
        private static readonly char[] colorHexes = new char[]
        {
            '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'
        };
        private const float MAX_RAD_MINUTES = 45f;
        private const float MAX_RADS = 300f;
        private const float RADS_PER_SECOND = 0.11111111f; // MAX_RADS / MAX_RAD_MINUTES / 60

        private float m_startTime;
        private bool m_isSetup;
        private bool m_notified;
        private ExtendedPlayerAgent m_player;

        public D2PlayerRadiationComponent(IntPtr value) : base(value)
        {
        }

        private void FixedUpdate()
        {
            var rads = m_player.GetRads();
            // Uses the stored rads, not the reduced displayed value: 225 rads adds 0.5 infection
            // per step, and from 277.5 rads on the amount stays at 0.85.
            var infection = Mathf.Min((rads.Value - 150f) / 150f, 0.85f);
            if (infection > 0)
                m_player.Damage.ModifyInfection(new pInfection
                {
                    amount = infection,
                    effect = pInfectionEffect.None,
                    mode = pInfectionMode.Add
                }, true, true);
        }

        private void Update()
        {
            if (m_isSetup)
            {
                m_player.SetRads(m_player.GetRads() + (Rad)(RADS_PER_SECOND * Time.deltaTime));
                var rad = m_player.GetRads();
                // 1800 seconds is 30 minutes; at RADS_PER_SECOND alone that is 200 stored rads,
                // which are shown as 150 until this point.
                if (Time.time - m_startTime > 1800f)
                {
                    if (!m_notified)
                    {
                        GuiManager.PlayerLayer.m_wardenIntel.SetWardenObjectiveText("> msgCat::Obj.Info\n>\n<size=200%><color=red>NOTICE: More accurate radiation reading taken - Concluded higher radition levels</color></size>");
                        GuiManager.PlayerLayer.m_wardenIntel.SetVisible(true, 10f);
                        m_notified = true;
                    }
                } else 
                {
                    rad = (Rad)(rad.Value * 0.75f);
                }
                if (rad.Value > MAX_RADS)
                {
                    m_player.Damage.NoAirDamage(m_player.Damage.HealthMax);
                    GuiManager.InteractionLayer.MessageVisible = false;
                    GuiManager.InteractionLayer.TimerVisible = false;
                    // Disabling the component stops both Update and FixedUpdate, so the kill is
                    // not repeated each frame.
                    enabled = false;
                }
                else
                {
                    // Green and blue fade as rads rise: for example, 150 rads gives 127, hex 7f,
                    // for the colour #ff7f7f.
                    var greenBlue = (byte)(255 - Mathf.Lerp(0f, 255f, rad.Value / MAX_RADS));
                    var greenBlueHex = $"{colorHexes[greenBlue / 16]}{colorHexes[greenBlue % 16]}";
                    // Rounds to four decimals for both the text and the timer fraction.
                    var roundedRads = Mathf.Round(rad.Value * 10000) / 10000f;

                    GuiManager.InteractionLayer.MessageVisible = true;
                    GuiManager.InteractionLayer.TimerVisible = true;
                    GuiManager.InteractionLayer.SetMessage($"<color=#ff{greenBlueHex}{greenBlueHex}>{((Rad)roundedRads).ToString(true)}/{MAX_RADS} Rad</color>", ePUIMessageStyle.Default, -1);
                    GuiManager.InteractionLayer.SetTimer(roundedRads / MAX_RADS);
                }
            }
        }
        public void Setup()
        {
            if (!m_isSetup)
            {
                m_player = ExtendedPlayerAgent.LocalPlayer;
                m_startTime = Time.time;
                m_isSetup = true;
            }
        }
    }
}
