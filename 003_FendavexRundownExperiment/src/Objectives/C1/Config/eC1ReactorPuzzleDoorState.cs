/*
 * Three door states for the reactor puzzle config, with None as the zero default.
 */
namespace Fendavex.RundownExperiment.Objectives.C1.Config
{
    public enum eC1ReactorPuzzleDoorState
    {
        None,

        Open,

        Unlock
    }
}
