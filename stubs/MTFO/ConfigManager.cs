// Stand-in for MTFO (MTFO.Managers): where the rundown's game data and custom files are. The setting is the
// GameData folder beside the program, a copy of the repo's data folder.
using System;
using System.IO;

namespace MTFO.Managers
{
    public static class ConfigManager
    {
        public static string GameDataPath = Path.Combine(AppContext.BaseDirectory, "GameData");

        public static string CustomPath = Path.Combine(GameDataPath, "Custom");

        public static bool HasCustomContent = Directory.Exists(CustomPath);
    }
}
