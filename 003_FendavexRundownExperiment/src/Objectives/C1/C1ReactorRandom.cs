/*
 * Supplies reproducible pseudo-random floats for the C1 reactor puzzle. It precomputes a table
 * from Seed and reads it in sequence from a position set by SubSeed, so the same seed and sub-seed
 * replay the same values. Each read is also registered with a seed debugger.
 */
using Fendavex.RundownExperiment.Utilities;

namespace Fendavex.RundownExperiment.Objectives.C1
{
    public class C1ReactorRandom : IRandom
    {
        private float[] m_values;
        private readonly int m_valuesSize;
        private int m_seed;
        private int m_subseed;
        private int m_step = 0;

        public int Seed
        {
            get => m_seed;
            set
            {
                m_seed = value;
                PopulateWithSeed();
            }
        }
        public int SubSeed
        {
            get => m_subseed;
            set
            {
                // Reads m_values, so Seed has to be assigned before SubSeed.
                m_step = value % m_values.Length;
                m_subseed = value;
            }
        }
        public LG_SeedDebugger SeedDebugger { get; set; }

        public C1ReactorRandom(int valuesSize = 2024)
        {
            SeedDebugger = GOUtil.CreateChildWithComponent<LG_SeedDebugger>(null, "C1ReactorPuzzle.Round > SEED DEBUGGER ");                
            m_valuesSize = valuesSize;
        }

        private void PopulateWithSeed()
        {
            var random = new System.Random(Seed);
            m_values = new float[m_valuesSize];

            for (var i = 0; i < m_values.Length; i++) m_values[i] = (float)random.NextDouble();
        }

        public float Value(string debugTag = "NO_TAG")
        {
            // The step advances before the read, so after SubSeed = 0 the first value comes from
            // index 1, and with the default size index 2023 wraps to 0.
            m_step++;
            m_step %= m_valuesSize;

            SeedDebugger.RegisterFloatValueGrab(debugTag);
            return m_values[m_step];
        }

        /// <summary>
        /// Reads by index without moving the step.
        /// </summary>
        public float Value(int customIndex) => m_values[customIndex % m_valuesSize];

        public float Range(float a, float b, string debugTag = "NO_TAG")
        {
            a += Value("FROM_FLOAT_RANGE_" + debugTag) * (b - a);
            SeedDebugger.RegisterFloatRangeGrab(debugTag);

            return a;
        }

        public int Range(int a, int b, string debugTag = "NO_TAG")
        {
            // The cast truncates toward zero, so Range(0, 5) with a value of 0.5 returns 2.
            a += (int)(Value("FROM_INT_RANGE_" + debugTag) * (b - a));
            SeedDebugger.RegisterIntRangeGrab(debugTag);

            return a;
        }
    }
}
