using UnityEngine;
namespace Fendavex.RundownExperiment.Networking
{
    /// <summary>
    /// A networked state owner identified by a ushort Key, linked to the provider that reacts to
    /// its state.
    /// </summary>
    public interface INET_StateReplicator
    {
        ushort Key { get; }
        INET_StateReplicatorProvider Provider { get; }
    }

    /// <summary>
    /// The object side of a replicator. Its gameObject is the scene object that owns the state.
    /// </summary>
    public interface INET_StateReplicatorProvider
    {
        INET_StateReplicator GetStateReplicator();
        GameObject gameObject { get; } 
    }

    /// <summary>
    /// S is the replicated state struct. isRecall marks a change that comes from a restored state
    /// rather than a live update.
    /// </summary>
    public interface INET_StateReplicatorProvider<S> : INET_StateReplicatorProvider where S : struct
    {
        void OnStateChange(S oldState, S newState, bool isRecall);
    }

    /// <summary>
    /// Interface that defines things required to have and work on state replicator provider.
    /// </summary>
    /// <typeparam name="S">State Struct</typeparam>
    /// <typeparam name="I">Interaction Struct</typeparam>
    public interface INET_StateReplicatorProvider<S, I> : INET_StateReplicatorProvider<S> where S : struct where I : struct
    {
        void AttemptInteract(I interaction);
    }

    public interface INET_StateReplicator<S> : INET_StateReplicator where S : struct
    {
        /// <summary>
        /// Hides the non-generic Provider so callers get the typed provider.
        /// </summary>
        new INET_StateReplicatorProvider<S> Provider { get; }
    }

    /// <summary>
    /// State Replicator Provider that has an interaction state
    /// </summary>
    /// <typeparam name="S">State Struct</typeparam>
    /// <typeparam name="I">Interact Struct</typeparam>
    public interface INET_StateReplicator<S, I> : INET_StateReplicator<S> where S : struct where I : struct
    {
        /// <summary>
        /// Narrows Provider again to the type that also accepts interactions.
        /// </summary>
        new INET_StateReplicatorProvider<S, I> Provider { get; }
    }
}
