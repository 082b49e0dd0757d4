/*
 * Declares C1Event, a class with no fields, methods or behavior.
 */
using AIGraph;
using Enemies;
using GameData;
using LevelGeneration;

namespace Fendavex.RundownExperiment.CustomObjectives.C1 {
    public class C1Event {
	}
}
