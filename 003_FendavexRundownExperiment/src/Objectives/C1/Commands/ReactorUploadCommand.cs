/*
 * A terminal command with ID 51 named REACTOR_UPLOAD that expects an IP and a code. If either is
 * missing it prints usage lines. Otherwise it passes both to the reactor's current round upload.
 */
using Fendavex.CustomTerminalPuzzles;

namespace Fendavex.RundownExperiment.Objectives.C1.Commands
{
    public class ReactorUploadCommand : TerminalCommand
    {
        public C1ReactorPuzzle Reactor { get; set; }
        public ReactorUploadCommand(C1ReactorPuzzle reactor) : base(51, "REACTOR_UPLOAD", "Uploads an encoded debugging code.")
        {
            Reactor = reactor;
        }

        public override void OnReceiveCommand(string inputLine, string param1, string param2)
        {
            // Both arguments must be non-empty; any non-empty text is forwarded unchecked.
            if (string.IsNullOrEmpty(param1) || string.IsNullOrEmpty(param2))
            {
                terminal.AddOutput("Usage: REACTOR_UPLOAD [IP] [CODE]", true);
                terminal.AddOutput("\t\t\t[IP] The IP to upload to", true);
                terminal.AddOutput("\t\t\t[CODE] The code to upload to said ip", true);
                // Blank line after the usage text.
                terminal.AddOutput("", true);
            }
            else
            {
                // Needs Reactor and its current round to be set.
                Reactor.CurrentRound.Upload.AttemptUpload(param1, param2);
            }
        }
    }
}
