/*
 * Identifies a level by rundown tier and expedition index.
 */
namespace Fendavex.CustomProgression.Data
{
    public class LevelInfoData
    {
        public eRundownTier Tier { get; set; }
        public int ExpeditionIndex { get; set; }
    }
}
