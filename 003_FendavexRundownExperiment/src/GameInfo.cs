/*
 * Keeps the game's current and previous GameState and the current expedition in static fields
 * shared by the whole program. Assigning a new CurrentState moves the old value into
 * PreviousState, logs the change to the console, and dispatches on flags. A state with the InLevel
 * bit calls the level-load hook. Otherwise, a state with the InLobby bit resets the expedition to
 * None and calls the lobby hook. Assigning either property its present value does nothing.
 */
using System;

namespace Fendavex.RundownExperiment
{
    public static class GameInfo
    {
        private static GameState previousState;
        private static GameState currentState;

        private static CurrentExpedition currentExpedition;

        public static GameState PreviousState
        {
            get
            {
                return previousState;
            }
        }
        public static GameState CurrentState
        {
            get
            {
                return currentState;
            }

            set
            {
                if (value == currentState)
                    return;

                previousState = currentState;
                currentState = value;
                OnGameStateChanged(currentState);

            }
        }

        public static CurrentExpedition CurrentExpedition
        {
            get => currentExpedition;
            set
            {
                if (value == currentExpedition)
                    return;

                currentExpedition = value;

            }
        }


        private static void OnGameStateChanged(GameState newState)
        {

            System.Console.WriteLine("State changed to " + Enum.GetName(typeof(GameState), newState));

            // InLevel is tested first, so a state carrying both bits runs only the level-load
            // hook.
            if ((newState & GameState.InLevel) > 0)
            {
                RundownExperimentHooks.OnLevelLoad();
            }
            else if ((newState & GameState.InLobby) > 0)
            {
                CurrentExpedition = CurrentExpedition.None;
                RundownExperimentHooks.OnEnterLobby();
            }

        }

    }
    

    
}
