/*
 * Runs a terminal puzzle with three attempts and several rounds, and reports it as a custom
 * objective item. Setup builds the starting state, the code-zone lists for each attempt, an
 * optional chained security scan, the terminal commands and a B2PuzzleComponent. That component
 * calls Component_Update every frame, which builds the rounds once the level is in play and then
 * ticks the current round. AttemptInteract turns a requested interaction into a target
 * pB2TerminalPuzzleState and passes it to ChangeStateSync. The master sends that state through the
 * state packet, and every caller applies it locally through OnChangeState, which runs round exit
 * and enter hooks, the startup coroutine, terminal output, and the solve or fail outcome.
 */
using Fendavex.CustomTerminalPuzzles;
using Fendavex.RundownExperiment.Objectives.B2.Commands;
using Fendavex.RundownExperiment.Objectives.B2.Rounds;
using Fendavex.RundownExperiment.Utilities;
using Fendavex.RundownExperiment.Utils;
using GameData;
using LevelGeneration;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using Fendavex.RundownExperiment.Networking;
using CustomLevelProgression.Networking;

namespace Fendavex.RundownExperiment.Objectives.B2
{
    using GameInfo = Fendavex.RundownExperiment.Utilities.GameInfo;

    public class B2TerminalPuzzle : Fendavex.CustomTerminalPuzzles.TerminalPuzzle, ICustomObjectiveItem
    {
        /// <summary>
        /// Set at the very end of Setup; ChangeStateSync sends through a null-conditional call, so
        /// a state change made before then is applied locally but not sent.
        /// </summary>
        private NET_B2TerminalPuzzleStatePacket statePacket;

        #region Puzzle State
        /// <summary>
        /// Fixed at 3; it sets how many code-zone lists Setup builds and the limit the Reset
        /// interaction checks against.
        /// </summary>
        public int MaxAttempts => 3;
        /// <summary>
        /// Counts from 1, which is why CodeZonesForAttempt subtracts 1 before indexing.
        /// </summary>
        public int AttemptNumber => m_currentState.attempt;

        public LG_LayerType PuzzleLayer { get; set; }

        /// <summary>
        /// OnChangeState always overwrites status, but attempt changes only on Startup, and round
        /// changes only on Startup, InRound, FinishedAllRounds and FailedPuzzle. So the attempt
        /// value 4 carried by a FailedPuzzle state is never stored.
        /// </summary>
        private pB2TerminalPuzzleState m_currentState;
        public pB2TerminalPuzzleState CurrentState => m_currentState;

        public ChainedPuzzles.ChainedPuzzleInstance ChainedPuzzle { get; set; }
        #endregion

        #region Rounds
        /// <summary>
        /// A value of -1 means no active round; CurrentRound maps it to null and otherwise indexes
        /// Rounds directly, so that list must already be built by SetupRounds.
        /// </summary>
        public int RoundIndex => m_currentState.round;

        // Round Stuff

        public B2TerminalPuzzleRound CurrentRound => RoundIndex < 0 ? null : Rounds[RoundIndex];
        public List<B2TerminalPuzzleRound> Rounds { get; set; }
        /// <summary>
        /// Holds one list per attempt, indexed by attempt minus 1; Setup fills every list with the
        /// same zone indices.
        /// </summary>
        public List<List<GameData.eLocalZoneIndex>> CodeZones { get; set; }
        /// <summary>
        /// Attempt 1 reads CodeZones[0] and attempt 3 reads CodeZones[2]; only attempts 1 to
        /// MaxAttempts have a list.
        /// </summary>
        public List<GameData.eLocalZoneIndex> CodeZonesForAttempt => CodeZones[AttemptNumber - 1];

        /// <summary>
        /// Ensures the rounds are built once, by SetupRounds, on the first frame where
        /// GameInfo.InLevel is true.
        /// </summary>
        private bool m_setupRounds = false;
        #endregion

        #region ICustomObjectiveItem stuffs

        /// <summary>
        /// These ICustomObjectiveItem members are read from the wrapped terminal, so the puzzle
        /// reports the terminal's node, name, transform and pickup state as its own.
        /// </summary>
        public AIGraph.AIG_CourseNode SpawnNode => terminal.SpawnNode;
        public string PublicName => terminal.PublicName;
        public Transform transform => terminal.Terminal.transform;

        /// <summary>
        /// Set only by the OnPuzzleSolved handler added in SetupObjective.
        /// </summary>
        private bool m_isSolved = false;
        public bool ObjectiveItemSolved => m_isSolved;

        public ePickupItemStatus PickupItemStatus => terminal.PickupItemStatus;
        public Player.PlayerAgent PickedUpByPlayer => terminal.PickedUpByPlayer;

        /// <summary>
        /// Ensures CustomObjectiveManager hears about the find only once per puzzle, however often
        /// proximity is entered.
        /// </summary>
        bool m_found = false;
        public void OnProximityEnter()
        {
            if (!m_found)
            {
                CustomObjectiveManager.OnLocalPlayerFoundObjectiveItem(this.SpawnNode.LayerType, this);
                m_found = true;
            }
        }

        #endregion

        #region Puzzle Stuff

        /// <summary>
        /// Registers the puzzle as a custom item on its terminal's layer and fills the item name
        /// and location fragments from the terminal. It also hooks OnPuzzleSolved, so every peer
        /// marks the puzzle solved while only the master reports it.
        /// </summary>
        public void SetupObjective()
        {
            // Passing false makes CustomObjectiveManager store this item and add a null
            // placeholder to the game's item list at the same index.
            CustomObjectiveManager.RegisterObjectiveItemForCollection(this.terminal.SpawnNode.LayerType, this, false);

            WardenObjectiveManager.SetObjectiveTextFragment(this.terminal.SpawnNode.LayerType, GameData.eWardenTextFragment.ItemName, this.terminal.ItemKey);
            WardenObjectiveManager.SetObjectiveTextFragment(this.terminal.SpawnNode.LayerType, GameData.eWardenTextFragment.ItemLocation, this.terminal.SpawnNode.m_zone.NavInfo.GetFormattedText(LG_NavInfoFormat.Long));

            OnPuzzleSolved += () =>
            {
                m_isSolved = true;
                if (SNetwork.SNet.IsMaster)
                {
                    CustomObjectiveManager.OnLocalPlayerSolvedObjectiveItem(this.terminal.SpawnNode.LayerType, this);
                }
            };
        }

        /// <summary>
        /// The order matters. The objective registration and starting state come first; the
        /// terminal commands and the per-frame component are added after CodeZones and
        /// ChainedPuzzle exist.
        /// </summary>
        public override void Setup()
        {
            SetupObjective();

            // Attempt 1 with round -1 means no round is active until the Startup flow moves the
            // puzzle to round 0.
            m_currentState = new pB2TerminalPuzzleState
            {
                attempt = 1,
                status = B2TerminalPuzzleStatus.NotStarted,
                round = -1,

                terminalID = Terminal.SyncID
            };

            // The terminal's own layer selects which floor layer's zones are counted below.
            PuzzleLayer = Terminal.SpawnNode.m_area.m_zone.m_layer.m_type;

            var layer = Utilities.GameInfo.GetLayerFromFloor(LevelGeneration.Builder.CurrentFloor, PuzzleLayer);
            // Counts the layer's zones whose local index is above 4. For example, a layer with
            // zones 0 to 7 gives a count of 3.
            int codeZoneCount = 0;
            for (int i = 0; i < layer.m_zones.Count; i++)
            {
                var zone = layer.m_zones[i];
                if ((int)zone.LocalIndex > 4)
                {
                    ++codeZoneCount;
                }
            }

            // Each attempt's list holds consecutive indices starting at 5, one per counted zone. A
            // count of 3 gives [5, 6, 7] for each of the three attempts.
            CodeZones = new List<List<GameData.eLocalZoneIndex>>();
            for (int i = 0; i < MaxAttempts; i++)
            {
                var localZones = new List<GameData.eLocalZoneIndex>();
                for (int j = 0; j < codeZoneCount; j++)
                {
                    localZones.Add((GameData.eLocalZoneIndex)(5 + j));
                }
                CodeZones.Add(localZones);
            }

            // A chained scan exists only when the layer's active objective names a
            // ChainedPuzzleToActive block. It is placed at the terminal's security scan align
            // point.
            if (WardenObjectiveManager.ActiveWardenObjective(Terminal.SpawnNode.LayerType).ChainedPuzzleToActive != 0u)
            {
                ChainedPuzzle = ChainedPuzzles.ChainedPuzzleManager.CreatePuzzleInstance(GameData.ChainedPuzzleDataBlock.GetBlock(WardenObjectiveManager.ActiveWardenObjective(Terminal.SpawnNode.LayerType).ChainedPuzzleToActive), terminal.SpawnNode.m_area, terminal.m_wardenObjectiveSecurityScanAlign.position, terminal.m_wardenObjectiveSecurityScanAlign);
                // Once the scan is solved, ChainedPuzzle is cleared and the puzzle moves to round
                // 0 in the InRound state. This is the path StartupRoutine relies on when a scan
                // exists.
                ChainedPuzzle.OnPuzzleSolved += (Il2CppSystem.Action)new System.Action(() =>
                {
                    ChainedPuzzle = null;
                    ChangeStateSync(new pB2TerminalPuzzleState() { round = 0, attempt = AttemptNumber, status = B2TerminalPuzzleStatus.InRound });
                });
            }



            // All commands
            Terminal.AddCustomCommand(new RootCommand(this));
            Terminal.AddCustomCommand(new AdminVerifyCommand(this));
            Terminal.AddCustomCommand(new DisableLockdownCommand(this));

            // Attaching the component to the terminal's game object is what makes Component_Update
            // run every frame.
            B2PuzzleComponent component = this.Terminal.Terminal.gameObject.AddComponent<B2PuzzleComponent>();
            component.Setup(this);

            statePacket = NET_B2TerminalPuzzleStatePacket.GetOrCreate();
        }

        /// <summary>
        /// Only the master stamps the terminal's SyncID and sends the state. Every caller, master
        /// or not, then applies the state locally against the current one.
        /// </summary>
        private void ChangeStateSync(pB2TerminalPuzzleState newState, bool isDropIn = false)
        {
            if (NET.IsMaster)
            {
                newState.terminalID = Terminal.SyncID;
                statePacket?.Send(newState);
            }

            OnChangeState(m_currentState, newState, isDropIn);
        }

        // Called to request to change the state of the puzzle
        public void AttemptInteract(B2TerminalPuzzleInteractionType interaction)
        {
            UnityEngine.Debug.Log($"B2TerminalPuzzle.AttemptInteract: Interaction: {interaction}");
            // Each interaction builds a complete target state from AttemptNumber and RoundIndex as
            // they are now; OnChangeState later decides which fields it keeps.
            switch (interaction)
            {
                case B2TerminalPuzzleInteractionType.Startup:
                    // Although round 0 is requested here, OnChangeState's Startup case resets the
                    // round to -1 and leaves round 0 to StartupRoutine or to the scan callback.
                    ChangeStateSync(new pB2TerminalPuzzleState() { attempt = AttemptNumber, status = B2TerminalPuzzleStatus.Startup, round = 0 });
                    break;
                case B2TerminalPuzzleInteractionType.NextRound:
                    // With three rounds, NextRound from round 2 gives 3 >= 3 and finishes all
                    // rounds, while NextRound from round 0 moves on to round 1.
                    if (RoundIndex + 1 >= Rounds.Count)
                    {
                        ChangeStateSync(new pB2TerminalPuzzleState() { attempt = AttemptNumber, status = B2TerminalPuzzleStatus.FinishedAllRounds, round = -1 });
                    }
                    else
                    {
                        ChangeStateSync(new pB2TerminalPuzzleState() { attempt = AttemptNumber, status = B2TerminalPuzzleStatus.InRound, round = RoundIndex + 1 });
                    }
                    break;
                case B2TerminalPuzzleInteractionType.Reset:
                    // Reset during attempt 3 gives 4 > 3 and fails the puzzle; during attempt 1 it
                    // restarts Startup as attempt 2.
                    if (AttemptNumber + 1 > MaxAttempts)
                    {
                        ChangeStateSync(new pB2TerminalPuzzleState() { attempt = (AttemptNumber + 1), status = B2TerminalPuzzleStatus.FailedPuzzle, round = -1 });
                    }
                    else
                    {
                        ChangeStateSync(new pB2TerminalPuzzleState() { attempt = (AttemptNumber + 1), status = B2TerminalPuzzleStatus.Startup, round = -1 });
                    }
                    break;
                case B2TerminalPuzzleInteractionType.CompletePuzzle:
                    // Keeps the current round, and OnChangeState's FinishedPuzzle case leaves the
                    // stored round untouched.
                    ChangeStateSync(new pB2TerminalPuzzleState() { attempt = AttemptNumber, status = B2TerminalPuzzleStatus.FinishedPuzzle, round = RoundIndex });
                    break;
            }
        }

        /// <summary>
        /// Shows timed terminal messages, and then either starts round 0 directly or activates the
        /// chained scan whose solve callback starts round 0.
        /// </summary>
        private IEnumerator StartupRoutine()
        {
            if (AttemptNumber > 1)
            {
                Terminal.AddOutput("", true);
                Terminal.AddOutput(TerminalLineType.SpinningWaitDone, "<color=orange>Verification failed</color>", 5f);
                yield return new WaitForSeconds(5f);
                // During attempt 2 this gives 3 - 2 + 1 = 2 attempts remaining; during attempt 3
                // it gives 1, printed in the singular form.
                int attemptsRemaining = (MaxAttempts - AttemptNumber + 1);
                Terminal.AddOutput(TerminalLineType.Normal, $"Restarting verification ({attemptsRemaining} attempt{(attemptsRemaining == 1 ? "" : "s")} remaining)", 5f);
                yield return new WaitForSeconds(5f);
            }
            else
            {
                Terminal.AddOutput("", true);
                Terminal.AddOutput(TerminalLineType.SpinningWaitDone, "<color=yellow>Attempting to gain root access...</color>", 5f);
                yield return new WaitForSeconds(5f);
                Terminal.AddOutput(TerminalLineType.ProgressWait, "Notice: Verification required", 2f);
                yield return new WaitForSeconds(2f);
            }
            Terminal.AddOutput("", true);
            Terminal.AddOutput("<color=red><b>Error: Verification required. Use command <color=orange>ADMIN_VERIFY</color> to verify codes.</b></color>", true);
            Terminal.AddOutput("", true);

            // ChainedPuzzle is null either because none was created in Setup or because a solved
            // scan cleared it, so a retry after a solved scan skips the scan.
            if (ChainedPuzzle == null)
            {
                // Not chained, so just skip over the first round lol
                ChangeStateSync(new pB2TerminalPuzzleState() { round = 0, attempt = AttemptNumber, status = B2TerminalPuzzleStatus.InRound });
            }
            else
            {
                // Starts the scan!
                ChainedPuzzle.AttemptInteract(ChainedPuzzles.eChainedPuzzleInteraction.Activate);
            }
            yield break;
        }

        /// <summary>
        /// The old state is only logged. Status is always copied, and each case then decides which
        /// other fields to take.
        /// </summary>
        public void OnChangeState(pB2TerminalPuzzleState oldState, pB2TerminalPuzzleState newState, bool isDropin = false)
        {
            UnityEngine.Debug.Log($"B2TerminalPuzzle.OnStateChange. new status: {newState.status}, new round: {newState.round}, new attempt: {newState.attempt}, old status: {oldState.status}, old round: {oldState.round}, old attempt: {oldState.attempt}");

            m_currentState.status = newState.status;

            switch (newState.status)
            {
                // The current round is exited before the round index is reset, because
                // CurrentRound is read from that index.
                case B2TerminalPuzzleStatus.Startup:
                    m_currentState.attempt = newState.attempt;

                    CurrentRound?.OnRoundExit();

                    m_currentState.round = -1;

                    CoroutineHandler.Add(StartupRoutine(), true);
                    break;
                case B2TerminalPuzzleStatus.InRound:
                    // The order is: exit the old round, store the new index, then print the new
                    // round's message and enter it; a round index of -1 prints nothing.
                    CurrentRound?.OnRoundExit();

                    m_currentState.round = newState.round; 
                    if (CurrentRound != null)
                    {
                        Terminal.AddOutput("", true);
                        Terminal.AddOutput(CurrentRound.GetRoundTerminalMessage(), true);
                        Terminal.AddOutput("", true);
                        CurrentRound.OnRoundEnter();
                    }
                    break;
                case B2TerminalPuzzleStatus.FinishedAllRounds:
                    // Clears the round and shows, in the terminal and on the objective panel, that
                    // root access is gained, then hides the interaction message timer.
                    CurrentRound?.OnRoundExit();

                    m_currentState.round = -1;
                    
                    // Finished all rounds

                    Terminal.AddOutput("", true);
                    Terminal.AddOutput("<b><color=green>ROOT ACCESS AQUIRED</color></b>", true);
                    Terminal.AddOutput("", true);

                    // The panel text is built from Terminal.ItemKey, so players see which terminal
                    // takes the DISABLE_LOCKDOWN command.
                    GuiManager.PlayerLayer.m_wardenIntel.SetWardenObjectiveText($"> msgCat::Obj.Info\n>\n<color=red><size=150%>ENTER COMMAND <color=orange>DISABLE_LOCKDOWN</color> IN <color=orange>{Terminal.ItemKey}</color> TO DISABLE LOCKDOWN IN DEEPER SECTORS</size></color>");
                    GuiManager.PlayerLayer.m_wardenIntel.SetVisible(true, 10f);
                    GuiManager.InteractionLayer.SetMessageTimer(0f);
                    GuiManager.InteractionLayer.MessageTimerVisible = false;
                    break;
                case B2TerminalPuzzleStatus.FinishedPuzzle:
                    // Raises the handler added in SetupObjective; the round index stays as it was.
                    OnPuzzleSolved?.Invoke();
                    break;

                case B2TerminalPuzzleStatus.FailedPuzzle:
                    // Exits any active round and hides the timer before forcing the fail.
                    CurrentRound?.OnRoundExit();

                    m_currentState.round = -1;
                    GuiManager.InteractionLayer.SetMessageTimer(0f);
                    GuiManager.InteractionLayer.MessageTimerVisible = false;

                    // Only sets a flag, and only on the master; the flag is consumed later by
                    // CheckExpeditionFailed.
                    CustomObjectiveManager.ForceExpeditionFail();
                    break;
            }
        }

        /// <summary>
        /// Ticks the round only when RoundIndex lies between 0 and Rounds.Count - 1, then builds
        /// the rounds on the first in-level frame.
        /// </summary>
        public void Component_Update()
        {
            if (RoundIndex > -1)
            {
                if (RoundIndex < Rounds.Count)
                {
                    CurrentRound.Update();
                }
            }

            if (!m_setupRounds && GameInfo.InLevel)
            {
                SetupRounds();
            }
        }

        /// <summary>
        /// Builds three rounds in a fixed order; the m_setupRounds guard makes later calls do
        /// nothing.
        /// </summary>
        public void SetupRounds()
        {
            if (!m_setupRounds)
            {
                Rounds = new List<B2TerminalPuzzleRound>();
                Rounds.Add(new Round1());
                Rounds.Add(new Round2());
                Rounds.Add(new Round3());

                for (int i = 0; i < Rounds.Count; i++)
                {
                    // Each round gets its position in the list and this puzzle, matching the
                    // indices RoundIndex refers to.
                    Rounds[i].Setup(i, this);
                }

                m_setupRounds = true;
            }
        }

        /// <summary>
        /// Called from CustomObjectiveManager.CheckWardenObjectiveStatus when this item's index
        /// becomes the active one; it puts the terminal's key into the ItemName fragment.
        /// </summary>
        public void ActivateWardenObjectiveItem()
        {
            UnityEngine.Debug.Log($"B2TerminalPuzzle.ActivateWardenObjectiveItem, m_itemKey: {Terminal.ItemKey} Round Count: {Rounds.Count}");
            WardenObjectiveManager.SetObjectiveTextFragment(SpawnNode.LayerType, eWardenTextFragment.ItemName, Terminal.ItemKey);
        }

        /// <summary>
        /// Leaves everything as it is, so deactivating this item from CheckWardenObjectiveStatus
        /// changes nothing.
        /// </summary>
        public void DeactivateWardenObjectiveItem()
        {
        }

        #endregion
    }
}
