namespace Fendavex.RundownExperiment.TerminalPuzzles
{
    /// <summary>
    /// State with no behaviour of its own beyond the base class.
    /// </summary>
    public class C1R_None : C1R_Base
    {
        public C1R_None(C1ExtendedReactorPuzzle reactor) : base(reactor)
        {
        }
    }
}
