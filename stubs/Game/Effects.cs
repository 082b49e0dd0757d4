// Stand-in for the game's visual effects (FX_EffectSystem): effects are played by group at a place; the
// stand-in has no renderer and only records what was played.
namespace FX_EffectSystem
{
    public enum FX_GroupName
    {
        Concrete
    }

    public static class FX_Manager
    {
        public static UnityEngine.Vector3 EffectTargetPosition;

        public static bool PlayLocalVersion;

        public static readonly System.Collections.Generic.List<(FX_GroupName group, UnityEngine.Vector3 position)> m_played = new();

        public static void PlayEffect(bool localOnly, FX_GroupName group, UnityEngine.Transform parent, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation, bool vfxCulling) => m_played.Add((group, position));
    }
}
