/*
 * Contract for a tick-driven queue that runs added tasks in turn and reports overall and
 * current-task progress.
 */
namespace Fendavex.RundownExperiment.Updater
{
    public interface IUpdateTaskQueue
    {
        bool Empty { get; }
        float QueueProgress { get; }
        bool HasTask { get; }
        float TaskProgress { get; }
        string TaskName { get; }
        string TaskOperationName { get; }

        void Tick();
        void AddTask(IUpdateTask task);
    }
}
