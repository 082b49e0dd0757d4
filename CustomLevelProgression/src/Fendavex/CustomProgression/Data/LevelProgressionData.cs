/*
 * Pairs a level with the list of progression entries defined for it.
 */
using System.Collections.Generic;

namespace Fendavex.CustomProgression.Data
{
    public class LevelProgressionData
    {
        public LevelInfoData Level { get; set; }

        public List<ProgressionInfoData> Data { get; set; }
    }
}
