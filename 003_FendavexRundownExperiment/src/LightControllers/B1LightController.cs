/*
 * Runs a per-light state machine: random breathing between full and 90% intensity, a nine-second
 * blackout whose last two seconds fade back in, and a one-second pulse between the base color and
 * b2Color. Each Switch method sets the starting point, and Update moves on from there every frame.
 * OnCreate must run first, because it captures the base color and disables the animator.
 */
using LevelGeneration;
using UnityEngine;

namespace Fendavex.RundownExperiment.LightControllers
{
    public class B1LightController : A2DependentLightController
    {
        /// <summary>
        /// NONE leaves Update idle until one of the Switch methods is called.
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

        static Color b2Color = new Color(1f, 0.29411766f, 0.29411766f);

        public B1LightController(System.IntPtr value) : base(value)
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
            // Each breathing half lasts a random 0.2 to 10 seconds, picked again at every turn.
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

        /// <summary>
        /// This is accepted in every state, so calling it during TURN_OFF ends the blackout at once
        /// and sets full base intensity.
        /// </summary>
        public void SwitchToFlashInState()
        {
            light.ChangeColor(baseColor);
            light.ChangeIntensity(baseIntensity);

            state = LightState.FLASH_IN;
            time = 0f;
            maxTime = 1f;
        }

        public void SwitchToFlashOutState()
        {
            light.ChangeColor(b2Color);
            light.ChangeIntensity(baseIntensity);

            state = LightState.FLASH_OUT;
            time = 0f;
            maxTime = 1f;
        }

        void Update()
        {
            if (state == LightState.DIM_IN)
            {
                // Time advances before the check, so the final frame lands exactly on the target.
                // With base 1, maxTime 4 and time 2, the light is at 0.95.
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
                    light.ChangeColor(b2Color);
                    state = LightState.FLASH_OUT;
                    time = 0f;
                    maxTime = 1f;
                }
                else
                    light.ChangeColor(Color.Lerp(baseColor, b2Color, time / maxTime));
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
                    light.ChangeColor(Color.Lerp(b2Color, baseColor, time / maxTime));
            }
            else if (state == LightState.TURN_OFF)
            {
                // The light stays dark for 7 seconds, then fades in over 2. At time 8 it is at
                // half the base intensity, and at 9 the flash loop begins.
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
