/*
 * Contract for one update step that a queue starts, then ticks while reading its name, operation,
 * progress and completion.
 */
namespace Fendavex.RundownExperiment.Updater
{
    public interface IUpdateTask
    {
        float TaskProgress { get; }
        string TaskName { get; }
        string CurrentOperationName { get; }
        bool Completed { get; }

        void Tick(IUpdateTaskQueue queue);
        void Start(IUpdateTaskQueue queue);
    }
}
