/*
 * Tests the rundown experiment plug-ins as loaded by the chainloader. It checks that both plug-in
 * entries are present, that puzzle types of both generations are registered under their objective
 * IDs, and that syringe items apply their effects. It also checks that a custom warden event
 * drives a radiation meter and that the state hooks of both generations follow game state changes.
 * PuzzleFor calls the handler's non-public GetTerminalPuzzle by reflection and returns the type of
 * the puzzle it builds, or null.
 */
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
            // The lookup is static and non-public, so it is found through reflection. A null
            // puzzle yields a null type through the null-conditional operator.
            var lookup = typeof(CustomTerminalPuzzleHandler).GetMethod("GetTerminalPuzzle", BindingFlags.NonPublic | BindingFlags.Static);
            return lookup.Invoke(null, new object[] { new WardenObjectiveDataBlock { persistentID = objectiveID } })?.GetType();
        }

        [Fact]
        public void OneEntryLoadsAndRegistersBothGenerations()
        {
            Assert.Contains("dev.fendavex.gtfo.CustomLevelProgression", IL2CPPChainloader.Plugins.Keys);
            Assert.IsType<RundownExperimentCore.RundownExperimentPlugin>(IL2CPPChainloader.Plugins["dev.fendavex.gtfo.RundownExperimentCore"]);

            // Objective IDs 75 and 78 map to older-generation puzzle types and 5111 to a newer
            // one, all registered by the same plug-in load.
            Assert.Equal(typeof(RundownExperiment.TerminalPuzzles.B2TerminalPuzzle), PuzzleFor(75));
            Assert.Equal(typeof(RundownExperiment.TerminalPuzzles.B3LogsPuzzle), PuzzleFor(78));
            Assert.Equal(typeof(RundownExperiment.Objectives.B2.B2TerminalPuzzle), PuzzleFor(5111));
        }

        /// <summary>
        /// A player, hurt to 10 of 25 health, uses the syringe item; the plug-in's effect replaces the game's injection.
        /// </summary>
        private static PlayerAgent Inject(uint itemID)
        {
            var owner = new GameObject("player").AddComponent<PlayerAgent>();
            // Setup with a new network player gives the agent its damage data. Health is then
            // lowered to 10 so healing has room to show.
            owner.Setup(new SNetwork.SNet_Player());
            owner.Damage.Health = 10f;
            var coroutine = UseSyringe(itemID, owner);
            while (coroutine.MoveNext()) { }
            // State 1 at the end means the plug-in's effect ran in place of the game's own
            // injection steps.
            Assert.Equal(1, coroutine.__1__state);
            return owner;
        }

        [Fact]
        public void Syringe152DealsItsFullHealthDamage() => Assert.False(Inject(152).Alive);

        [Fact]
        public void Syringe155GivesATwentySecondMeleeBuffAndInfection()
        {
            var owner = Inject(155);
            // The buff timer must equal the current time plus 20 seconds to three decimal places,
            // and infection must lie between 0.1 and 0.15.
            Assert.Equal(Time.time + 20f, owner.MeleeBuffTimer, 3);
            Assert.InRange(owner.Damage.Infection, 0.1f, 0.15f);
        }

        [Fact]
        public void Syringe156HealsAndInfects()
        {
            var owner = Inject(156);
            // The heal must land between 15 % and 25 % of the 25 maximum, so health must end
            // between 13.75 and 16.25.
            Assert.InRange(owner.Damage.Health, 10f + 0.15f * 25f, 10f + 0.25f * 25f);
            Assert.InRange(owner.Damage.Infection, 0.1f, 0.15f);
        }

        [Fact]
        public void RadiationEvent5310BuildsUpRadsOnTheLocalPlayerToDeath()
        {
            var player = PlayerManager.GetLocalPlayerAgent();
            // Event type 5310 is run once with trigger None, which attaches the radiation
            // component to the local player.
            WardenObjectiveManager.CheckAndExecuteEventsOnTrigger(new() { new WardenObjectiveEventData { Type = (eWardenObjectiveEventType)5310 } }, eWardenObjectiveEventTrigger.None, false);
            var meter = player.GetComponent<RundownExperiment.Objectives.D2.D2PlayerRadiationComponent>();
            try
            {
                void Minutes(float minutes)
                {
                    // Twelve ticks of 5 seconds make up one simulated minute.
                    for (int i = 0; i < minutes * 12; i++)
                    {
                        EngineLoop.Tick(5f);
                    }
                }
                // 300 rad in 45 minutes, shown at 75 % for the first 30.
                Minutes(15);
                // At 15 minutes the reading shows 75 and there is no infection yet. By 25 minutes
                // infection has begun, by 31 the more accurate reading appears, and by 46 the
                // player is dead and the meter disabled.
                Assert.StartsWith("<color=#ffbfbf>75", GuiManager.InteractionLayer.m_message);
                Assert.Equal(0f, player.Damage.Infection);
                Minutes(10);
                Assert.True(player.Damage.Infection > 0f);
                Minutes(6);
                Assert.Contains("More accurate radiation reading", GuiManager.PlayerLayer.m_wardenIntel.m_text);
                Minutes(15);
                Assert.False(player.Alive);
                Assert.False(meter.enabled);
            }
            finally
            {
                // Cleanup removes the meter, resets rads to zero and restores full health, zero
                // infection and Alive, so the shared local player is whole for other tests.
                UnityEngine.Object.Destroy(meter);
                CustomLevelProgression.ExtendedPlayerAgent.TryGet(player, out var extended);
                RundownExperiment.Utilities.ExtendedPlayerExtensions.SetRads(extended, (RundownExperiment.Utilities.Units.Rad)0f);
                (player.Damage.Health, player.Damage.Infection, player.Alive) = (player.Damage.HealthMax, 0f, true);
            }
        }

        [Fact]
        public void StateHooksOfBothGenerationsRun()
        {
            // Both generations' state trackers report AfterLevel, and after the finally block both
            // report Lobby.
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
