/*
 * Base for lights that stay dimmed until the A2 generator is completed. OnCreate records the
 * light's starting intensity, and Setup cuts it to 5% on the A1 expedition (2.0 becomes 0.1) and
 * to zero on any other.
 */
using Fendavex.RundownExperiment.Progression;
using UnityEngine;

namespace Fendavex.RundownExperiment.LightControllers
{
    public class A2DependentLightController : LightControllerBase
    {
        protected float baseIntensity;


        public A2DependentLightController(System.IntPtr value) : base(value)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            baseIntensity = light.GetIntensity();
        }

        public override void Setup()
        {
            //If A2 is not powered on
            if (!LevelProgression.Instance.CompletedA2Generator)
            {
                light.ChangeIntensity(GameInfo.CurrentExpedition == CurrentExpedition.A1 ? baseIntensity * 0.05f : 0f);
            }
        }
    }
}
