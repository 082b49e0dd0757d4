using System;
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
            IL2CPPChainloader.LoadPlugins(AppContext.BaseDirectory);
            GameBoot.Boot();
        }
    }

    [CollectionDefinition(Name)]
    public sealed class GameCollection : ICollectionFixture<GameFixture>
    {
        public const string Name = "Game";
    }
}
