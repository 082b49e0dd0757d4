/*
 * A Unity component placed beside an LG_Light that applies one CustomLightData. Setup stores the
 * data, fetches the light and its animator from the same object, and starts a coroutine. It passes
 * the color and intensity read at that moment, before any delay. The coroutine waits Delay seconds
 * and sets the animator flag. It then fades intensity and color from those starting values to
 * their targets over FadeDuration, one step per frame.
 */
using LevelGeneration;
using System;
using System.Collections;
using UnityEngine;

namespace Fendavex.CustomProgression
{
    public class ProgressionLightController : MonoBehaviour
    {
        private LG_Light light;
        private LG_LightAnimator animator;
        private Fendavex.CustomProgression.Data.CustomLightData data;

        public ProgressionLightController(IntPtr value) : base(value)
        {
        }

        private IEnumerator UpdateNewData(Color oldColor, float oldIntensity)
        {
            yield return new WaitForSeconds(data.Delay);

            animator.enabled = data.LightAnimatorsEnabled;

            bool changeIntensity = data.IntensitySettings.Enabled;
            float newIntensity = 0f;
            // When intensity is disabled, newIntensity stays 0 but is never applied. Example with
            // old intensity 2 and Intensity 3: Set gives 3, AddToIntensity gives 5,
            // MultiplyByIntensity gives 6.
            if (changeIntensity)
            {
                var type = data.IntensitySettings.Operation;
                switch (type)
                {
                    case Data.eIntensityOperation.Set:
                        newIntensity = data.IntensitySettings.Intensity;
                        break;
                    case Data.eIntensityOperation.AddToIntensity:
                        newIntensity = oldIntensity + data.IntensitySettings.Intensity;
                        break;
                    case Data.eIntensityOperation.MultiplyByIntensity:
                        newIntensity = oldIntensity * data.IntensitySettings.Intensity;
                        break;
                }
            }

            bool changeColor = data.ColorSettings.Enabled;
            Color newColor = data.ColorSettings.Color;

            float time = 0f;
            // The fraction is elapsed time over FadeDuration; for example, 0.5 seconds into a
            // 2-second fade gives 0.25. With FadeDuration 0 or less, the loop is skipped and the
            // targets are set at once.
            while(time < data.FadeDuration)
            {
                if (changeIntensity)
                {
                    light.ChangeIntensity(Mathf.Lerp(oldIntensity, newIntensity, time / data.FadeDuration));
                }

                if (changeColor)
                {
                    light.ChangeColor(Color.Lerp(oldColor, newColor, time / data.FadeDuration));
                }

                yield return null;
                time += Time.deltaTime;
            }

            // Sets the exact targets, because the loop ends before the fraction reaches 1.
            if (changeIntensity)
                light.ChangeIntensity(newIntensity);

            if (changeColor)
                light.ChangeColor(newColor);
        }

        public void Setup(Fendavex.CustomProgression.Data.CustomLightData data)
        {
            this.data = data;
            light = GetComponent<LevelGeneration.LG_Light>();
            animator = GetComponent<LG_LightAnimator>();

            StartCoroutine(UpdateNewData(light.m_color, light.GetIntensity()));
        }

        

    }
}
