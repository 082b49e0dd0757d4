/*
 * Warm-up state settings add nothing to the base state settings.
 */
namespace Fendavex.RundownExperiment.Objectives.C1.Config
{
    public class C1ReactorPuzzleWarmUpStateSettings : C1ReactorPuzzleBaseStateSettings
    {
    }
}
