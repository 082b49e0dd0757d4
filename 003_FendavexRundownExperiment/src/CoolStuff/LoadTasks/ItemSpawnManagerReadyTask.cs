/*
 * Defines the LoadTask base and a task that is finished once the item spawn manager is ready to
 * spawn items, with progress reported as only 0 or 1.
 */
namespace Fendavex.RundownExperiment.CoolStuff.LoadTasks
{
    class ItemSpawnManagerReadyTask : LoadTask
    {
        public override bool Finished()
        {
            return ItemSpawnManager.ReadyToSpawnItems;
        }
        public override float GetProgress()
        {
            if (ItemSpawnManager.ReadyToSpawnItems)
            {
                return 1.0f;
            }
            else
            {
                return 0.0f;
            }
        }
    }

    abstract class LoadTask
    {
        public abstract float GetProgress();
        public abstract bool Finished();
        public bool Started { get; set; }
        public virtual void Tick() { }
        /// <summary>
        /// Started becomes true only here, so overrides must call base.Start.
        /// </summary>
        public virtual void Start()
        {
            Started = true;
        }
    }
}
