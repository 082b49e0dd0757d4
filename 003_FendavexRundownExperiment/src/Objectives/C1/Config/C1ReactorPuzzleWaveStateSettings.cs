/*
 * Wave state settings: the base settings plus an ordered list of waves.
 */
using System.Collections.Generic;

namespace Fendavex.RundownExperiment.Objectives.C1.Config
{
    public class C1ReactorPuzzleWaveStateSettings : C1ReactorPuzzleBaseStateSettings
    {
        public List<C1ReactorPuzzleWaveInfo> Waves { get; set; }
    }
}
