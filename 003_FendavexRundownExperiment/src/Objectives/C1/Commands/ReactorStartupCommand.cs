/*
 * A terminal command with ID 50 named REACTOR_STARTUP. On the master only, it asks the C1 reactor
 * puzzle to start its startup.
 */
using Fendavex.CustomTerminalPuzzles;
using UnityEngine;

namespace Fendavex.RundownExperiment.Objectives.C1.Commands
{
    public class ReactorStartupCommand : TerminalCommand
    {
        private C1ReactorPuzzle reactor;

        public ReactorStartupCommand(C1ReactorPuzzle reactor) : base(50, "REACTOR_STARTUP", "Initiates the startup of the nuclear reactor")
        {
            this.reactor = reactor;
        }

        public override void OnReceiveCommand(string inputLine, string param1, string param2)
        {
            // Command arguments are ignored, and non-master machines do nothing.
            if (CustomLevelProgression.Networking.NET.IsMaster)
                reactor.AttemptInteract(eC1ReactorInteractionType.InitiateStartup, null, null, 0f, 0f, C1ReactorRoundStateName.None);
        }
    }
}
