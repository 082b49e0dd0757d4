/*
 * Random value and float or int range calls, each with an optional debug tag.
 */
using System;

namespace Fendavex.RundownExperiment.Utilities
{
    interface IRandom
    {
        float Value(string debugTag = "NO_TAG");
        float Range(float a, float b, string debugTag = "NO_TAG");
        int Range(int a, int b, string debugTag = "NO_TAG");
    }
}
