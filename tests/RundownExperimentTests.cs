using System;
using System.Reflection;
using BepInEx.IL2CPP;
using Fendavex.CustomTerminalPuzzles;
using GameData;
using Player;
using UnityEngine;
using Xunit;
using RootGameInfo = Fendavex.RundownExperiment.GameInfo;
using RootGameState = Fendavex.RundownExperiment.GameState;
using Utilities = Fendavex.RundownExperiment.Utilities;

namespace Fendavex.Tests
{
    [Collection(GameCollection.Name)]
    public class RundownExperimentTests
    {
        private static SyringeFirstPerson._ApplySyringe_d__18 UseSyringe(uint itemID, PlayerAgent owner)
        {
            var syringe = new GameObject("syringe").AddComponent<SyringeFirstPerson>();
            syringe.ItemDataBlock = new ItemDataBlock { persistentID = itemID };
            syringe.Owner = owner;
            syringe.FPItemHolder = owner.FPItemHolder;
            return syringe.ApplySyringe();
        }

        private static Type PuzzleFor(uint objectiveID)
        {
            var lookup = typeof(CustomTerminalPuzzleHandler).GetMethod("GetTerminalPuzzle", BindingFlags.NonPublic | BindingFlags.Static);
            return lookup.Invoke(null, new object[] { new WardenObjectiveDataBlock { persistentID = objectiveID } })?.GetType();
        }

        [Fact]
        public void OneEntryLoadsAndRegistersBothGenerations()
        {
            Assert.Contains("dev.fendavex.gtfo.CustomLevelProgression", IL2CPPChainloader.Plugins.Keys);
            Assert.IsType<RundownExperimentCore.RundownExperimentPlugin>(IL2CPPChainloader.Plugins["dev.fendavex.gtfo.RundownExperimentCore"]);

            Assert.Equal(typeof(RundownExperiment.TerminalPuzzles.B2TerminalPuzzle), PuzzleFor(75));
            Assert.Equal(typeof(RundownExperiment.TerminalPuzzles.B3LogsPuzzle), PuzzleFor(78));
            Assert.Equal(typeof(RundownExperiment.Objectives.B2.B2TerminalPuzzle), PuzzleFor(5111));

            var owner = new GameObject("player").AddComponent<PlayerAgent>();
            owner.Setup(new SNetwork.SNet_Player());
            foreach (uint id in new uint[] { 152, 155, 156 })
            {
                var coroutine = UseSyringe(id, owner);
                while (coroutine.MoveNext()) { }
                // The plug-in's effect replaced the game's injection step.
                Assert.Equal(1, coroutine.__1__state);
            }
            Assert.True(owner.MeleeBuffTimer > Time.time);
            Assert.True(owner.Damage.Infection > 0.2f);
        }

        [Fact]
        public void StateHooksOfBothGenerationsRun()
        {
            GameStateManager.ChangeState(eGameStateName.AfterLevel);
            try
            {
                Assert.Equal(RootGameState.AfterLevel, RootGameInfo.CurrentState);
                Assert.Equal(Utilities.GameState.AfterLevel, Utilities.GameInfo.CurrentState);
            }
            finally
            {
                GameStateManager.ChangeState(eGameStateName.Lobby);
            }
            Assert.Equal(RootGameState.Lobby, RootGameInfo.CurrentState);
            Assert.Equal(Utilities.GameState.Lobby, Utilities.GameInfo.CurrentState);
        }
    }
}
