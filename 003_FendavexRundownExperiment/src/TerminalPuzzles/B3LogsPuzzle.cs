/*
 * Turns a terminal into an extra warden objective item. Setup registers the terminal for
 * collection, adds its key to the main layer's item list, raises the required-terminal count and
 * hides one correct log among five experiment logs. Players must find the log that got the first
 * LOG_FILES entry and run UPLOAD with its name. A correct upload queues the solve callback to run
 * when the terminal's output queue ends. That callback strikes the key through in the item list,
 * raises the solved count and sends StartExtract or PlaceItem depending on whether enough
 * terminals are solved.
 */
using System;
using Fendavex.CustomTerminalPuzzles;
using GameData;
using LevelGeneration;
using UnityEngine;

namespace Fendavex.RundownExperiment.TerminalPuzzles
{
    public class B3LogsPuzzle : TerminalPuzzle
    {
        /// <summary>
        /// Six entries for five log names: the first entry goes only to the randomly chosen correct
        /// log, and log i otherwise gets entry i + 1, so entries 1 to 5 line up with LOG_NAMES 0 to
        /// 4.
        /// </summary>
        private static readonly string[] LOG_FILES = new string[]
        {
            "Experiment Log #██████\r\n" +
            "Subject: ███████████████\r\n" +
            "Lead Doctor: ███████████████\r\n" +
            "Results: <color=red>ERROR: TEXT IS TOO LARGE FOR PREVIEW (1.687 GB)</color>",

            "Experiment Log #██████\r\n" +
            "\r\n" +
            "Subject: ███████████████\r\n" +
            "Lead Doctor: ███████████████\r\n" +
            "Results: Not good",

            "Experiment Log #██████\r\n" +
            "\r\n" +
            "Subject: ███████████████\r\n" +
            "Lead Doctor: ███████████████\r\n" +
            "Results: Acceptable",

            "Experiment Log #██████\r\n" +
            "\r\n" +
            "Subject: ███████████████\r\n" +
            "Lead Doctor: ███████████████\r\n" +
            "Results: Terrible, subject broke out and killed ███ scientists",

            "Experiment Log #██████\r\n" +
            "\r\n" +
            "Subject: ███████████████\r\n" +
            "Lead Doctor: ███████████████\r\n" +
            "Results: ██████████████████████████████████████",

            "Experiment Log #██████\r\n" +
            "\r\n" +
            "Subject: ███████████████\r\n" +
            "Lead Doctor: ███████████████\r\n" +
            "Results: Excellent; Subject remains in hyperstasis whilst still being under control"
        };
        
        /// <summary>
        /// UPLOAD compares the upper-cased argument against the name at correctIndex, so these
        /// names must stay upper case to ever match.
        /// </summary>
        private static readonly string[] LOG_NAMES = new string[]
        {
            "EXPERIMENT_A.LOG",
            "EXPERIMENT_B.LOG",
            "EXPERIMENT_C.LOG",
            "EXPERIMENT_D.LOG",
            "EXPERIMENT_E.LOG"
        };

        /// <summary>
        /// Index into LOG_NAMES of the log holding LOG_FILES[0]; set near the end of Setup and read
        /// by UploadCommand when the command runs.
        /// </summary>
        private int correctIndex = 0;

        public override void Setup()
        {
            terminal.m_isWardenObjective = true;
            // Registers the terminal in its spawn layer's collection, which the IndexOf lookup in
            // the solve callback relies on.
            WardenObjectiveManager.RegisterObjectiveItemForCollection(terminal.SpawnNode.LayerType, terminal.Terminal.Cast<iWardenObjectiveItem>());
            // These fragments are always the main layer's, whatever the terminal's spawn layer,
            // and this same dictionary is captured by the solve callback below.
            var objectiveTextFragments = WardenObjectiveManager.Current.m_textFragmentInputs[LG_LayerType.MainLayer];
            OnPuzzleSolved += new Action(() =>
            {
                // Set before the early return, so the terminal counts as solved even when the
                // objective has already finished.
                terminal.ObjectiveItemSolved = true;
                LG_LayerType layer = terminal.SpawnNode.LayerType;
                Debug.Log("WardenObjectiveManager.OnLocalPlayerSolvedObjectiveItem layer: " + layer.ToString() + " CurrentState: " + WardenObjectiveManager.CurrentState.ToString() + " ObjectiveType: " + WardenObjectiveManager.Current.m_activeWardenObjectives[layer].Type.ToString());
                if (WardenObjectiveManager.CurrentState.main_status == eWardenObjectiveStatus.AllWardenObjectiveItemsSolved)
                    return;
                // Position of this terminal in the layer's collection plus one, e.g. the second
                // registered item gives 2.
                byte itemIndexPlusOne = (byte)(WardenObjectiveManager.Current.m_objectiveItemCollection[layer].IndexOf(terminal.Cast<iWardenObjectiveItem>()) + 1);
                // Starts at 1 for the first solve when no count exists; an existing count such as
                // "1" parses and becomes 2.
                int terminalsSolved = 1;
                if (objectiveTextFragments.ContainsKey(eWardenTextFragment.ExtractTerminalsSolvedCount))
                {
                    var terminalsSolvedStr = objectiveTextFragments[eWardenTextFragment.ExtractTerminalsSolvedCount];
                    if (!string.IsNullOrEmpty(terminalsSolvedStr))
                    {
                        if (int.TryParse(terminalsSolvedStr, out terminalsSolved))
                            terminalsSolved++;

                        objectiveTextFragments[eWardenTextFragment.ExtractTerminalsSolvedCount] = terminalsSolved.ToString();
                    }
                }
                else
                    objectiveTextFragments.Add(eWardenTextFragment.ExtractTerminalsSolvedCount, terminalsSolved.ToString());
                
                // Defaults to 0, so a missing or empty required count lets any solve reach
                // PlaceItem.
                int terminalsRequired = 0;
                if (objectiveTextFragments.ContainsKey(eWardenTextFragment.TerminalsRequiredToSolve))
                {
                    var terminalsRequiredStr = objectiveTextFragments[eWardenTextFragment.TerminalsRequiredToSolve];
                    if (!string.IsNullOrEmpty(terminalsRequiredStr))
                    {
                        int.TryParse(terminalsRequiredStr, out terminalsRequired);
                    }
                }
                // Setup has already ensured this fragment exists. The key sits inside colour tags,
                // so "<color=orange>KEY</color>" becomes "<color=orange><s>KEY</s></color>".
                var itemReqs = objectiveTextFragments[eWardenTextFragment.ExtractItemsCollected];
                string terminalKey = terminal.ItemKey.ToUpper();
                var index = itemReqs.IndexOf(terminalKey);
                if (index > -1)
                {
                    itemReqs = itemReqs.Substring(0, index) + "<s>" + terminalKey + "</s>" + itemReqs.Substring(index + terminalKey.Length);
                }
                objectiveTextFragments[eWardenTextFragment.ExtractItemsCollected] = itemReqs;
                
                // Starting without a required count, two such terminals make it 2: the first solve
                // (count 1) sends StartExtract and the second (count 2) sends PlaceItem.
                WardenObjectiveManager.Current.AttemptInteract(new pWardenObjectiveInteraction()
                {
                    inLayer = layer,
                    type = (terminalsSolved >= terminalsRequired) ? eWardenObjectiveInteractionType.PlaceItem : eWardenObjectiveInteractionType.StartExtract,
                    newSubObj = eWardenSubObjectiveStatus.Active,
                    forceUpdate = true,
                    itemIndexPlusOne = itemIndexPlusOne
                });
            });
            

            // Add item required replacement if not already
            if (objectiveTextFragments.ContainsKey(eWardenTextFragment.ExtractItemsCollected))
            {
                // Rewrites the list in English form with the new key last. "" gives "KEY"; "A"
                // gives "A and KEY"; "A and B" gives "A, B, and KEY"; "A, B, and C" splits into A,
                // B and "and C", drops that "and " and gives "A, B, C, and KEY", with KEY in
                // orange tags.
                string itemReqs = objectiveTextFragments[eWardenTextFragment.ExtractItemsCollected];
                if (itemReqs.Length == 0)
                {
                    itemReqs = "<color=orange>" + terminal.ItemKey.ToUpper() + "</color>";
                }
                else
                {
                    string[] commaParts = itemReqs.Split(new string[] { ", " }, StringSplitOptions.None);
                    if (commaParts.Length == 1)
                    {
                        string[] andParts = itemReqs.Split(new string[] { " and " }, StringSplitOptions.None);
                        if (andParts.Length == 1)
                        {
                            itemReqs += " and <color=orange>" + terminal.ItemKey.ToUpper() + "</color>";
                        }
                        else
                        {
                            itemReqs = andParts[0] + ", " + andParts[1] + ", and <color=orange>" + terminal.ItemKey.ToUpper() + "</color>";
                        }
                    }
                    else
                    {
                        itemReqs = "";
                        for (int i = 0; i < commaParts.Length; i++)
                        {
                            var req = commaParts[i];
                            if (req.StartsWith("and "))
                                req = req.Substring(4);
                            itemReqs += req;
                            itemReqs += ", ";
                        }
                        itemReqs += "and <color=orange>" + terminal.ItemKey.ToUpper() + "</color>";
                    }
                }
                objectiveTextFragments[eWardenTextFragment.ExtractItemsCollected] = itemReqs;
            }
            else
                objectiveTextFragments.Add(eWardenTextFragment.ExtractItemsCollected, "<color=orange>" + terminal.ItemKey.ToUpper() + "</color>");

            Console.WriteLine("> Spawned Log Puzzle");

            // Edit the grammar of the warden objective screen text (requires more)
            if (objectiveTextFragments.ContainsKey(eWardenTextFragment.TerminalsRequiredToSolve))
            {
                // A missing fragment is written as "1"; an existing number goes up by one, e.g.
                // "2" becomes "3", counting this terminal as one more required.
                string terminalsRequired = objectiveTextFragments[eWardenTextFragment.TerminalsRequiredToSolve];
                if (!string.IsNullOrEmpty(terminalsRequired))
                {
                    int terminalsRequiredInt = 1;
                    if (int.TryParse(terminalsRequired, out terminalsRequiredInt))
                        terminalsRequiredInt++;

                    objectiveTextFragments[eWardenTextFragment.TerminalsRequiredToSolve] = terminalsRequiredInt.ToString();
                }
            }
            else
                objectiveTextFragments[eWardenTextFragment.TerminalsRequiredToSolve] = "1";

            // UPLOAD reads correctIndex only when run, so registering it before correctIndex is
            // set is fine.
            terminal.AddCustomCommand(new UploadCommand(this));

            // Example: correctIndex 2 gives EXPERIMENT_C.LOG the first LOG_FILES entry, while
            // EXPERIMENT_A, B, D and E get entries 1, 2, 4 and 5.
            correctIndex = Builder.SessionSeedRandom.Range(0, LOG_NAMES.Length, "NO_TAG");
            for (int i = 0; i < LOG_NAMES.Length; i++)
            {
                terminal.AddLocalLog(new TerminalLogFileData()
                {
                    FileContent = (correctIndex == i ? LOG_FILES[0] : LOG_FILES[i + 1]),
                    FileName = LOG_NAMES[i],
                    AttachedAudioFile = 0,
                    AttachedAudioByteSize = 0
                });
            }
        }

        /// <summary>
        /// Terminal command that checks an uploaded log name against the chosen correct log and
        /// raises the puzzle's solve event.
        /// </summary>
        private class UploadCommand : TerminalCommand
        {
            private B3LogsPuzzle puzzle;
            /// <summary>
            /// Set only after the solve callback runs. Until then, repeated correct uploads keep
            /// queuing the callback, and only the first one queued solves.
            /// </summary>
            private bool solved;
            public UploadCommand(B3LogsPuzzle puzzle) : base(50, "UPLOAD", "Uploads a log file to the warden.\nUsage: UPLOAD <color=orange><noparse><LOG FILE></noparse></color>")
            {
                this.puzzle = puzzle;
                solved = false;
            }

            public override void OnReceiveCommand(string inputLine, string param1, string param2)
            {
                // Once solved, every further UPLOAD prints nothing.
                if (!solved)
                {
                    if (string.IsNullOrEmpty(param1))
                    {
                        terminal.AddOutput("<color=red>Error: No log file specified</color>");
                        terminal.AddOutput("");
                        terminal.AddOutput("<indent=20%>Usage: UPLOAD <color=orange><noparse><LOG FILE></noparse></color></indent>");
                        terminal.AddOutput("");
                    }
                    else
                    {
                        // Matching is case-insensitive against every log on this terminal, so any
                        // existing log gets the upload spinner; only the correct name passes the
                        // check below.
                        foreach (var key in terminal.m_localLogs.Keys)
                        {
                            if (key.ToLower() == param1.ToLower())
                            {
                                terminal.AddOutput(TerminalLineType.SpinningWaitDone, "Uploading", 10f);
                                if (param1.ToUpper() == LOG_NAMES[puzzle.correctIndex])
                                {
                                    terminal.AddOutput("Successfully uploaded <color=orange>" + param1.ToUpper() + "</color>");
                                    // The solve waits for the end of the command queue so it fires
                                    // after the 10-second upload spinner. The action is combined
                                    // with any existing handler rather than replacing it.
                                    var onEOQ = terminal.m_command.OnEndOfQueue;
                                    Il2CppSystem.Action action = (System.Action)(() =>
                                    {
                                        if (!solved)
                                            puzzle.OnPuzzleSolved?.Invoke();
                                        solved = true;
                                    });
                                    if (onEOQ == null)
                                        onEOQ = action;
                                    else
                                        onEOQ = (Il2CppSystem.Action)((Il2CppSystem.MulticastDelegate)onEOQ).CombineImpl(action);
                                    terminal.m_command.OnEndOfQueue = onEOQ;
                                }
                                else
                                {
                                    terminal.AddOutput(TerminalLineType.Normal, "<color=red>AN ERROR OCCURRED WHILST UPLOADING</color>", 2f);
                                    terminal.AddOutput("");
                                    terminal.AddOutput(TerminalLineType.Normal, "Make sure the log you are trying to upload is valid...", 2f);
                                }
                                // Stops at the first matching log, so the "no such log" error
                                // below appears only when nothing matched.
                                return;
                            }
                        }
                        terminal.AddOutput("<color=red>Error: No such log file exists</color>");
                        terminal.AddOutput("");
                    }
                }
            }
        }
    }
}
