using System.Collections.Generic;
using System.Linq;
using HarmonyLib;

namespace Fendavex.RundownExperiment.Patches
{
    /// <summary>
    /// Base of every patch class. Instances queued with QueueForPatchAll are installed together by PatchAll,
    /// and UnpatchAll removes what their Harmony instances applied.
    /// </summary>
    internal abstract class PatchBase
    {
        private static readonly List<PatchBase> queued = new List<PatchBase>();

        protected readonly Harmony harmony;

        protected PatchBase(Harmony harmony)
        {
            this.harmony = harmony;
        }

        public abstract void Patch();

        protected void QueueForPatchAll()
        {
            queued.Add(this);
        }

        public static void PatchAll()
        {
            for (int i = 0; i < queued.Count; i++)
            {
                queued[i].Patch();
            }
        }

        public static void UnpatchAll()
        {
            foreach (var harmony in queued.Select(patch => patch.harmony).Distinct())
            {
                harmony.UnpatchAll(harmony.Id);
            }
            queued.Clear();
        }
    }
}
