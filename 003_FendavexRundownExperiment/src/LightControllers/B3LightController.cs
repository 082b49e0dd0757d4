/*
 * Uses only the A2-dependent dimming inherited from its base class.
 */
namespace Fendavex.RundownExperiment.LightControllers
{
    public class B3LightController : A2DependentLightController
    {
        public B3LightController(System.IntPtr value) : base(value)
        {
        }
    }
}
