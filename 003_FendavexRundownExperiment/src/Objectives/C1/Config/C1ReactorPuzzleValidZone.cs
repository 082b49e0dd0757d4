/*
 * Identifies a zone by local index and layer, with its door settings and a ValidTerminalSpawns
 * value.
 */
using GameData;
using LevelGeneration;
using System.Runtime.CompilerServices;

namespace Fendavex.RundownExperiment.Objectives.C1.Config
{
    public class C1ReactorPuzzleValidZone
    {
        public eLocalZoneIndex ZoneIndex { get; set; }
        public LG_LayerType Layer { get; set; }
        public C1ReactorPuzzleDoorSettings DoorSettings { get; set; }
        public uint ValidTerminalSpawns { get; set; }
    }
}
