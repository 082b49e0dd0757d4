/*
 * Four patch kinds, with Prefix as the zero default value.
 */
namespace Fendavex.RundownExperiment.Patches
{
    internal enum PatchType
    {
        Prefix,
        Postfix,
        Transpiler,
        Finalizer
    }
}
