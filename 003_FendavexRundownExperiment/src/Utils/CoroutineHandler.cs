using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fendavex.RundownExperiment.Utils;

/// <summary>
/// Singleton that steps its own list of routines once per frame, so nested enumerators and
/// WaitForSeconds work without Unity's coroutine scheduler.
/// </summary>
public class CoroutineHandler : MonoBehaviour {
    public static CoroutineHandler Instance { get => instance; }
    private static CoroutineHandler instance;
    private List<Routine> routines;

    /// <summary>
    /// Pointer constructor lets the interop layer wrap an instance that lives on the game side.
    /// </summary>
    public CoroutineHandler(System.IntPtr value) : base(value) {
    }

    /// <summary>
    /// Adds an enumerator for execution on the handler once
    /// </summary>
    /// <param name="enumerator"></param>
    public static void Add(IEnumerator enumerator) {
        // don't allow null
        if (enumerator == null) return;

        // add to list
        instance.routines.Add(new Routine(enumerator));
    }

    /// <summary>
    /// Adds an enumerator for execution on the handler once; a level routine is dropped when the game is back in
    /// the lobby.
    /// </summary>
    public static void Add(IEnumerator enumerator, bool levelRoutine) {
        if (enumerator == null) return;

        instance.routines.Add(new Routine(enumerator) { LevelRoutine = levelRoutine });
    }

    /// <summary>
    /// Adds a corouting for execution on the handler once
    /// </summary>
    /// <param name="enumerator"></param>
    public void AddRoutine(IEnumerator enumerator) {
        // don't allow null
        if (enumerator == null) return;

        // add to list
        routines.Add(new Routine(enumerator));
    }

    /// <summary>
    /// Awake event
    /// </summary>
    private void Awake() {
        // store singleton instance
        instance = this;

        // setup coroutines
        routines = new List<Routine>();
    }

    /// <summary>
    /// Updates routines
    /// </summary>
    private void Update() {
        if (GameStateManager.CurrentStateName == eGameStateName.Lobby)
            routines.RemoveAll(routine => routine.LevelRoutine);

        // iterate through each routine
        for (int i = 0; i < routines.Count; ) {
            // check if complete
            Routine routine = routines[i];
            // A finished routine is removed without advancing i, so the element shifted into slot
            // i is still ticked this frame.
            if (routine.Tick())
                routines.RemoveAt(i);
            else
                i++;
        }
    }

    /// <summary>
    /// The actual waiting enumerator
    /// </summary>
    /// <param name="seconds"></param>
    /// <returns></returns>
    private static IEnumerator WaitForSecondsEnumerator(float seconds) {
        // Waiting is measured in scaled game time, so it stretches or pauses with Time.timeScale.
        float start = Time.time;

        while ((Time.time - start) < seconds)
            yield return null;
    }

    /// <summary>
    /// Keeps nested enumerators as a stack; only the top one advances each tick, and the parent
    /// resumes once the child is popped.
    /// </summary>
    private class Routine {
        private List<IEnumerator> stack;

        public bool LevelRoutine { get; init; }

        public Routine(IEnumerator enumerator) {
            stack = new List<IEnumerator>();
            stack.Add(enumerator);
        }

        public bool Tick() {
            // stack contains routines
            if (stack.Count > 0) {
                // get top item on stack
                var enumerator = stack[stack.Count - 1];
                // A freshly pushed child is first advanced on the next tick, so each level of
                // nesting costs one extra frame.
                bool result = enumerator.MoveNext();

                // finished, remove
                if (result == false) {
                    // Popping a finished child does not advance the parent in the same tick.
                    stack.RemoveAt(stack.Count - 1);
                }
                // enumerator did this routine tick
                else {
                    // check if it's a WaitForSeconds
                    var current = enumerator.Current;

                    // if waitforseconds add a waiting routine
                    if (current is WaitForSeconds forSeconds)
                        stack.Add(WaitForSecondsEnumerator(forSeconds.m_Seconds));
                    // if another enumerator, add to stack
                    else if (current is IEnumerator ienumerator)
                        stack.Add(ienumerator);
                }
            }

            // return whether complete
            return stack.Count == 0;
        }
    }
}
