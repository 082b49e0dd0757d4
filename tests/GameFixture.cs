using System;
using System.IO;
using System.Threading;
using BepInEx.IL2CPP;
using Xunit;

namespace Fendavex.Tests
{
    /// <summary>
    /// Loads the plug-ins once through the host's chainloader and boots the game stand-in; Harmony patches are
    /// process-wide, so every test shares this.
    /// </summary>
    public sealed class GameFixture
    {
        public GameFixture()
        {
            ReleaseServer.Serve(Path.Combine(AppContext.BaseDirectory, "release"));
            ReleaseServer.Redirect("https://raw.githubusercontent.com/");
            IL2CPPChainloader.LoadPlugins(AppContext.BaseDirectory);
            GameBoot.Boot();
        }

        /// <summary>
        /// Ticks frames, a millisecond apart, until the condition holds.
        /// </summary>
        public static bool FramesUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                GameBoot.Frames(1);
                Thread.Sleep(1);
            }
            return condition();
        }

        /// <summary>
        /// A security door of the level, built in a zone (in its first area's gate) and leading into another zone.
        /// </summary>
        public static LevelGeneration.LG_SecurityDoor SecurityDoor(LevelGeneration.LG_Zone builtIn, GameData.eLocalZoneIndex leadsTo)
        {
            var door = new UnityEngine.GameObject("SecurityDoor").AddComponent<LevelGeneration.LG_SecurityDoor>();
            door.LinkedToZoneData.LocalIndex = leadsTo;
            door.LinksToLayerType = builtIn.m_layer.m_type;
            var gate = door.gameObject.AddComponent<LevelGeneration.LG_Gate>();
            gate.SpawnedDoor = door;
            door.Setup(gate);
            door.transform.SetParent(builtIn.m_areas[0].transform, true);
            builtIn.m_areas[0].m_gates.Add(gate);
            return door;
        }
    }

    [CollectionDefinition(Name)]
    public sealed class GameCollection : ICollectionFixture<GameFixture>
    {
        public const string Name = "Game";
    }
}
