/*
 * Drives a light through a small timed state machine. The light can breathe slowly at random
 * between full and 90% intensity, go dark for nine seconds and then fade back up, or pulse
 * endlessly in one-second steps between its own color and an error color. Each public Switch
 * method sets the starting color, intensity, state and period, and Update then advances time every
 * frame and moves between states by itself. OnCreate captures the base color and intensity, so it
 * must run before any Switch call; it also disables the animator so the animator does not
 * overwrite these changes.
 */
using LevelGeneration;
using UnityEngine;

namespace Fendavex.RundownExperiment.LightControllers
{
    public class A1LightController : A2DependentLightController
    {
        /// <summary>
        /// NONE leaves Update idle, so the light stays as Setup left it until a Switch method is
        /// called.
        /// </summary>
        enum LightState
        {
            NONE,
            DIM_IN,
            DIM_OUT,
            TURN_OFF,
            FLASH_IN,
            FLASH_OUT
        }

        public A1LightController(System.IntPtr value) : base(value)
        {
        }

        Color baseColor;
        LightState state;
        float time;
        float maxTime;

        public override void OnCreate()
        {
            base.OnCreate();
            baseColor = light.m_color;

            if (animator != null)
                animator.enabled = false;

            state = LightState.NONE;
        }


        public void SwitchToDimInState()
        {
            light.ChangeColor(baseColor);
            light.ChangeIntensity(baseIntensity);

            state = LightState.DIM_IN;
            time = 0f;
            // Each half of the breathing cycle lasts a random 0.2 to 10 seconds, and a new length
            // is picked at every turn.
            maxTime = Random.Range(0.2f, 10f);
        }

        public void SwitchToDimOutState()
        {
            light.ChangeColor(baseColor);
            light.ChangeIntensity(baseIntensity * 0.9f);

            state = LightState.DIM_OUT;
            time = 0f;
            maxTime = Random.Range(0.2f, 10f);
        }

        public void SwitchToTurnOffState()
        {
            light.ChangeColor(baseColor);
            light.ChangeIntensity(0f);

            state = LightState.TURN_OFF;
            time = 0f;
            maxTime = 9f;
        }

        public void SwitchToFlashInState()
        {
            // A flash request during TURN_OFF is ignored, so the blackout and fade-in run to the
            // end. TURN_OFF then enters FLASH_IN by itself.
            if (state != LightState.TURN_OFF)
            {
                light.ChangeColor(baseColor);
                light.ChangeIntensity(baseIntensity);

                state = LightState.FLASH_IN;
                time = 0f;
                maxTime = 1f;
            }
        }

        static Color a1ErrorColor = new Color(1f, 0.29411766f, 0.29411766f);
        public void SwitchToFlashOutState()
        {
            light.ChangeColor(a1ErrorColor);
            light.ChangeIntensity(baseIntensity);

            state = LightState.FLASH_OUT;
            time = 0f;
            maxTime = 1f;
        }

        void Update()
        {
            if (state == LightState.DIM_IN)
            {
                // Time is advanced before the check, so the last frame snaps to the exact target
                // rather than a lerp value. Example: with base 2, maxTime 4 and time 1, Lerp(2,
                // 1.8, 0.25) gives 1.95.
                time += Time.deltaTime;
                if (time >= maxTime)
                {
                    light.ChangeIntensity(baseIntensity * 0.9f);
                    state = LightState.DIM_OUT;
                    time = 0f;
                    maxTime = Random.Range(0.2f, 10f);
                }
                else
                    light.ChangeIntensity(Mathf.Lerp(baseIntensity, baseIntensity * 0.9f, time / maxTime));
            }
            else if (state == LightState.DIM_OUT)
            {
                time += Time.deltaTime;
                if (time >= maxTime)
                {
                    light.ChangeIntensity(baseIntensity);
                    state = LightState.DIM_IN;
                    time = 0f;
                    maxTime = Random.Range(0.2f, 10f);
                }
                else
                    light.ChangeIntensity(Mathf.Lerp(baseIntensity * 0.9f, baseIntensity, time / maxTime));
            }
            else if (state == LightState.FLASH_IN)
            {
                time += Time.deltaTime;
                if (time >= maxTime)
                {
                    light.ChangeColor(a1ErrorColor);
                    state = LightState.FLASH_OUT;
                    time = 0f;
                    maxTime = 1f;
                }
                else
                    light.ChangeColor(Color.Lerp(baseColor, a1ErrorColor, time / maxTime));
            }
            else if (state == LightState.FLASH_OUT)
            {
                time += Time.deltaTime;
                if (time >= maxTime)
                {
                    light.ChangeColor(baseColor);
                    state = LightState.FLASH_IN;
                    time = 0f;
                    maxTime = 1f;
                }
                else
                    light.ChangeColor(Color.Lerp(a1ErrorColor, baseColor, time / maxTime));
            }
            else if (state == LightState.TURN_OFF)
            {
                // The light stays dark for the first 7 seconds and ramps up over the last 2. At
                // time 8 the factor is (8-7)/(9-7) = 0.5, which gives half the base intensity. At
                // 9 seconds it restores full intensity and starts the flash loop.
                time += Time.deltaTime;
                if (time >= maxTime)
                {
                    light.ChangeIntensity(baseIntensity);
                    state = LightState.FLASH_IN;
                    time = 0f;
                    maxTime = 1f;
                }
                else if (time > 7f)
                {
                    light.ChangeIntensity(Mathf.Lerp(0f, baseIntensity, (time - 7f) / (maxTime - 7f)));
                }
            }
        }
    }
}
