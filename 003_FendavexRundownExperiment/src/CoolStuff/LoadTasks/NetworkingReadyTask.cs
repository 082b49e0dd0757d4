/*
 * Polls on each Tick whether the current game state has the player's network ready to enter the
 * lobby, and latches done once it does; progress is 0 before that and 1 after.
 */
namespace Fendavex.RundownExperiment.CoolStuff.LoadTasks
{
    class NetworkingReadyTask : LoadTask
    {
        public override void Start()
        {
            base.Start();
            // Clears the latch so that a restarted task polls again.
            m_ready = false;
        }
        public override void Tick()
        {
            SNetwork.E_NetworkErrorCodes errorCode = 0;
            if (GameStateManager.CurrentState.PlayerHasNetworkReadyToEnterLobby(ref errorCode))
            {
                m_ready = true;
            }
        }

        private bool m_ready;

        public override bool Finished()
        {
            return m_ready;
        }
        public override float GetProgress()
        {
            if (m_ready)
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
