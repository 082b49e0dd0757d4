/*
 * Tests the syringe hook: an effect registered for an item ID replaces the game's injection inside
 * the ApplySyringe coroutine, while unregistered IDs keep the game's own path. UseSyringe builds a
 * player, item holder and syringe from new GameObjects, puts a consumable in the local backpack,
 * and returns the coroutine. Tests step it with MoveNext and inspect its state fields.
 */
using Fendavex.CustomSyringes;
using GameData;
using Player;
using UnityEngine;
using Xunit;

namespace Fendavex.Tests
{
    [Collection(GameCollection.Name)]
    public class CustomSyringesTests
    {
        private sealed class CountingSyringe : CustomSyringe
        {
            /// <summary>
            /// Counts OnInject calls so the tests can see whether the effect ran, and how many
            /// times.
            /// </summary>
            public int Injections;

            public override void OnInject(SyringeFirstPerson syringe) => Injections++;
        }

        private static SyringeFirstPerson._ApplySyringe_d__18 UseSyringe(uint itemID)
        {
            var holder = new GameObject("holder").AddComponent<FirstPersonItemHolder>();
            var owner = new GameObject("player").AddComponent<PlayerAgent>();
            owner.FPItemHolder = holder;
            var syringe = new GameObject("syringe").AddComponent<SyringeFirstPerson>();
            syringe.ItemDataBlock = new ItemDataBlock { persistentID = itemID };
            syringe.Owner = owner;
            syringe.FPItemHolder = holder;
            // The consumable is placed here so the test can check that using the syringe removes
            // it.
            PlayerBackpackManager.LocalBackpack.Slots[InventorySlot.Consumable] = new BackpackItem();
            return syringe.ApplySyringe();
        }

        [Fact]
        public void RegisteredSyringeRunsItsEffectInsteadOfTheGameInjection()
        {
            var effect = new CountingSyringe();
            CustomSyringeHandler.RegisterSyringe(9001, effect);
            var coroutine = UseSyringe(9001);

            // The first step does not inject. The second runs the effect, hides the item and
            // yields a 0.7-second wait. The third ends the coroutine, clears the apply flag and
            // the animation override, and removes the consumable.
            Assert.True(coroutine.MoveNext());
            Assert.Equal(0, effect.Injections);
            Assert.True(coroutine.MoveNext());
            Assert.Equal(1, effect.Injections);
            Assert.True(coroutine.__4__this.FPItemHolder.ItemHiddenTrigger);
            Assert.Equal(0.7f, ((WaitForSeconds)coroutine.__2__current).m_Seconds);
            Assert.True(coroutine.__4__this.m_applyTriggered);
            Assert.False(coroutine.MoveNext());
            Assert.Equal(1, effect.Injections);
            Assert.False(coroutine.__4__this.m_applyTriggered);
            Assert.False(coroutine.__4__this.FPItemHolder.m_itemAnimWeightOverride);
            Assert.False(PlayerBackpackManager.LocalBackpack.Slots.ContainsKey(InventorySlot.Consumable));
            // The game's own injection and cleanup steps were skipped.
            Assert.Equal(1, coroutine.__1__state);

            // Item 9002 has no registration: the coroutine waits 1 second, ends in state -1, and
            // the earlier effect is not called again.
            var unregistered = UseSyringe(9002);
            Assert.True(unregistered.MoveNext());
            Assert.True(unregistered.MoveNext());
            Assert.Equal(1f, ((WaitForSeconds)unregistered.__2__current).m_Seconds);
            Assert.False(unregistered.MoveNext());
            Assert.Equal(-1, unregistered.__1__state);
            Assert.Equal(1, effect.Injections);
        }

        [Fact]
        public void FirstRegistrationForAnIdWins()
        {
            var first = new CountingSyringe();
            var second = new CountingSyringe();
            // The second registration for 9003 is ignored, so only the first effect's count rises.
            CustomSyringeHandler.RegisterSyringe(9003, first);
            CustomSyringeHandler.RegisterSyringe(9003, second);
            var coroutine = UseSyringe(9003);

            while (coroutine.MoveNext()) { }

            Assert.Equal(1, first.Injections);
            Assert.Equal(0, second.Injections);
        }
    }
}
