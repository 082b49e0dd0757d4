/*
 * Done when PlayFabManager reports being logged in; progress reads the same flag, so it is only 0
 * or 1.
 */
namespace Fendavex.RundownExperiment.CoolStuff.LoadTasks
{
    class PlayfabLoggedInTask : LoadTask
    {
        public override bool Finished() => PlayFabManager.LoggedIn;
        public override float GetProgress()
        {
            if (PlayFabManager.LoggedIn)
            {
                return 1.0f;
            }
            else
            {
                return 0.0f;
            }
        }
    }
}
