/*
 * Controls lights whose brightness and behavior follow how many A2 cells are powered. OnCreate
 * caches the original color and intensity and derives a brightness capped by the powered share;
 * Setup applies it and enters IDLE. While a cluster with cells exists, Update waits a random 1 to
 * 10 seconds in IDLE, then may drop into a short FLASHING blackout whose odds shrink as more cells
 * are powered; once started, a two-second color alarm loops. The static OnGeneratorPowered and
 * OnWardenObjectiveCompleted push every registered A2 controller into FLASHING or into the alarm
 * loop.
 */
using Fendavex.RundownExperiment.Levels;
using UnityEngine;

namespace Fendavex.RundownExperiment.LightControllers
{
    public class A2LightController : LightControllerBase
    {
        static Color a2Color = new Color(1f, .5f, .5f);

        enum LightState
        {
            NONE,
            IDLE,
            FLASHING,
            ALARM_IN,
            ALARM_OUT
        }

        LightState state;
        float time;

        float originalIntensity;
        float maxIntensity;

        float maxTime;

        Color originalColor;

        public A2LightController(System.IntPtr value) : base(value)
        {
        }

        void RefreshMaxTime()
        {
            // Gives 1.000 to 10.000 seconds in millisecond steps; for example, 4500 becomes 4.5.
            maxTime = Random.RandomRangeInt(1000, 10000) / 1000f;
        }

        public override void OnCreate()
        {
            base.OnCreate();

            originalIntensity = light.GetIntensity();
            if (animator != null)
                animator.enabled = false;

            originalColor = light.m_color;

            // Brightness scales with the powered share but never drops below 20%. For example, 1
            // of 10 cells gives 0.2 rather than 0.1; with no cells the share is 0.
            maxIntensity = originalIntensity * Mathf.Clamp(A2Info.maxCells > 0 ? A2Info.cellsPowered / (float)A2Info.maxCells : 0f, .2f, 1f);

            state = LightState.NONE;
        }

        public override void Setup()
        {
            // Without a cluster maxTime is left unset, but Update does nothing until a cluster
            // with cells exists.
            if (A2Info.cluster != null)
                RefreshMaxTime();

            light.ChangeIntensity(maxIntensity);

            state = LightState.IDLE;
        }

        void Update()
        {
            if (A2Info.cluster != null && A2Info.maxCells > 0)
                {
                if (state == LightState.ALARM_IN)
                {
                    // The color fades to the alarm color over maxTime and the next branch fades it
                    // back, so the pair repeats every 4 seconds.
                    if (time < maxTime)
                    {
                        light.ChangeColor(Color.Lerp(originalColor, a2Color, time / maxTime));
                        time += Time.deltaTime;
                    }
                    else
                    {
                        light.ChangeColor(a2Color);
                        state = LightState.ALARM_OUT;
                        time = 0f;
                        maxTime = 2f;
                    }
                }
                else if (state == LightState.ALARM_OUT)
                {
                    if (time < maxTime)
                    {
                        light.ChangeColor(Color.Lerp(a2Color, originalColor, time / maxTime));
                        time += Time.deltaTime;
                    }
                    else
                    {
                        light.ChangeColor(originalColor);
                        state = LightState.ALARM_IN;
                        time = 0f;
                        maxTime = 2f;
                    }
                }
                else if (state == LightState.FLASHING)
                {
                    // The light stays dark for the first 0.2 seconds. Then Mathf.Lerp, whose
                    // factor clamps at 1, ramps it to maxIntensity over one second, so at time 0.7
                    // it is at half. After 1.2 seconds it returns to IDLE.
                    if (time > 1.2f)
                    {
                        state = LightState.IDLE;
                        light.ChangeIntensity(maxIntensity);
                        time = 0f;
                        return;
                    }
                    else if (time > 0.2f)
                    {
                        light.ChangeIntensity(Mathf.Lerp(0f, maxIntensity, (time - 0.2f)));
                    }

                    time += Time.deltaTime;
                }
                else if (state == LightState.IDLE)
                {
                    if (time > maxTime)
                    {
                        RefreshMaxTime();
                        time = 0f;

                        // A flash follows when the roll beats the powered share times 70. With 5
                        // of 10 cells only rolls above 35 flash; with every cell powered only
                        // rolls above 70 do.
                        int nextState = Random.RandomRangeInt(0, 100);
                        if (nextState > ((A2Info.cellsPowered / (float)A2Info.maxCells) * 70f))
                        {
                            state = LightState.FLASHING;
                            time = 0f;
                            light.ChangeIntensity(0f);
                        }

                        // Brightness is recomputed each period so it follows cells powered since
                        // Setup. The maxCells check at the top of Update guards this division.
                        maxIntensity = originalIntensity * Mathf.Clamp(A2Info.cellsPowered / (float)A2Info.maxCells, .2f, 1f);
                    }
                    else
                        time += Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// Restores the original color and the full original intensity rather than the cell-scaled
        /// one, then starts each A2 light on the alarm loop.
        /// </summary>
        public static void OnWardenObjectiveCompleted()
        {
            for (int i = 0; i < controllers.Count; i++)
            {
                var controller = controllers[i];
                if (controller is A2LightController a2Controller)
                {
                    a2Controller.light.ChangeColor(a2Controller.originalColor);
                    a2Controller.light.ChangeIntensity(a2Controller.originalIntensity);
                    a2Controller.state = LightState.ALARM_IN;
                    a2Controller.time = 0f;
                    a2Controller.maxTime = 2f;
                }
            }
        }

        public static void OnGeneratorPowered(bool isDropIn = false)
        {
            for (int i = 0; i < controllers.Count; i++)
            {
                var controller = controllers[i];
                if (controller is A2LightController a2Controller)
                {
                    a2Controller.state = LightState.FLASHING;
                    a2Controller.time = 0f;

                    // When every cell is powered the light is not cut to zero first. It keeps its
                    // level for the first 0.2 seconds of FLASHING, then ramps from zero.
                    if (A2Info.maxCells > 0 && A2Info.cellsPowered != A2Info.maxCells)
                        a2Controller.light.ChangeIntensity(0f);
                }
            }
        }
    }
}
