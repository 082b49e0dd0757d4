/*
 * Finished and progress both mirror PlayFabManager.GlobalTitleDataLoaded with no tick work, so
 * progress is only 0 or 1.
 */
namespace Fendavex.RundownExperiment.CoolStuff.LoadTasks
{
    class PlayfabGlobalTitleDataLoadedTask : LoadTask
    {
        public override bool Finished() => PlayFabManager.GlobalTitleDataLoaded;
        public override float GetProgress()
        {
            if (PlayFabManager.GlobalTitleDataLoaded)
            {
                return 1.0f;
            }
            else
            {
                return 0f;
            }
        }
    }
}
