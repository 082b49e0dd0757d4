/*
 * Static debug-output hook that returns immediately while the ENABLED constant is false.
 */
namespace Fendavex.RundownExperiment
{
    public static class ConsoleDebug
    {
        private const bool ENABLED = false;

        public static void WriteLine(object message)
        {
            if (!ENABLED)
                return;


        }
    }
    

}
