/*
 * Tests the multi-complex plug-in. For Expedition_Start resource sets it loads three complex
 * bundles and pools resources by sub-complex, so weak gates take doors from the pool of the
 * sub-complex they link from. Block makes a resource set with a new persistent ID and four
 * weak-gate entries, one of them a duplicate, and installs it as the builder's current set. Load
 * queues the loading job, and BuildWeakGate queues a gate build from a Refinery area to a DigSite
 * area. The constructor clears the loaded-bundle list, and queued jobs run through
 * LG_Factory.BuildJobs, which returns false while a job is still unfinished.
 */
using System.Linq;
using AIGraph;
using AssetShards;
using GameData;
using LevelGeneration;
using MultiComplexes;
using UnityEngine;
using Xunit;

namespace Fendavex.Tests
{
    [Collection(GameCollection.Name)]
    public class MultiComplexesTests
    {
        /// <summary>
        /// Incremented before use, so the first block gets ID 9101 and each later one a new ID.
        /// </summary>
        private static uint lastID = 9100;

        public MultiComplexesTests() => AssetShardManager.m_loadedBundles.Clear();

        private static ComplexResourceSetDataBlock Block(Expedition.Complex type)
        {
            var block = new ComplexResourceSetDataBlock { persistentID = ++lastID, name = "Test", ComplexType = type, BundleName = AssetBundleName.COMPLEX_MINING };
            // The four entries are digsite twice, one entry for All, and one lab entry.
            block.SmallWeakGates.AddRange(new[]
            {
                new ResourceData { Prefab = "weak/digsite", SubComplex = Expedition.SubComplex.DigSite },
                new ResourceData { Prefab = "weak/shared", SubComplex = Expedition.SubComplex.All },
                new ResourceData { Prefab = "weak/digsite", SubComplex = Expedition.SubComplex.DigSite },
                new ResourceData { Prefab = "weak/lab", SubComplex = Expedition.SubComplex.Lab }
            });
            Builder.ComplexResourceSetBlock = block;
            return block;
        }

        private static LG_LoadComplexDataSetResourcesJob Load(ComplexResourceSetDataBlock block)
        {
            var job = new LG_LoadComplexDataSetResourcesJob(block);
            LG_Factory.InjectJob(job, LG_Factory.BatchName.Setup);
            return job;
        }

        private static LG_Gate BuildWeakGate()
        {
            LG_Area Area(Expedition.SubComplex subComplex)
            {
                var zone = new GameObject("zone").AddComponent<LG_Zone>();
                zone.m_settings.m_zoneData.SubComplex = subComplex;
                var area = new GameObject("area").AddComponent<LG_Area>();
                area.m_zone = zone;
                return area;
            }
            var gate = new GameObject("gate").AddComponent<LG_Gate>();
            gate.Type = LG_GateType.Weak;
            // The Refinery side has no entries of its own, so its pool holds only the shared All
            // entry.
            gate.m_linksFrom = Area(Expedition.SubComplex.Refinery);
            gate.m_linksTo = Area(Expedition.SubComplex.DigSite);
            gate.CoursePortal = new AIG_CoursePortal();
            LG_Factory.InjectJob(new LG_BuildGateJob(gate, null, false), LG_Factory.BatchName.PlugToGate);
            return gate;
        }

        [Fact]
        public void ExpeditionStartLoadsTheThreeBundlesInOrderAndCompletes()
        {
            // The bundles load in the order mining, tech, service, and the job reports itself
            // done.
            var job = Load(Block(Expedition.Complex.Expedition_Start));
            Assert.True(LG_Factory.BuildJobs());
            Assert.True(job.m_loadingDone);
            Assert.Equal(new[] { AssetBundleName.COMPLEX_MINING, AssetBundleName.COMPLEX_TECH, AssetBundleName.COMPLEX_SERVICE }, AssetShardManager.m_loadedBundles);
        }

        [Fact]
        public void PooledSetHoldsEachSubComplexAndAllWithoutDuplicates()
        {
            // Pooling drops the duplicate digsite entry and adds the All entry to each
            // sub-complex. Refinery gets only the shared entry, and the All pool holds digsite and
            // shared.
            Assert.True(MultiComplexResourceSetDataBlock.TryGet(Block(Expedition.Complex.Expedition_Start), out var pooled));
            string[] Prefabs(ExtendedSubComplex subComplex) => pooled.GetOrAddSubComplex(subComplex).SmallWeakGates.Select(r => r.Prefab).ToArray();
            Assert.Equal(new[] { "weak/digsite", "weak/shared" }, Prefabs(ExtendedSubComplex.DigSite));
            Assert.Equal(new[] { "weak/shared" }, Prefabs(ExtendedSubComplex.Refinery));
            Assert.Equal(new[] { "weak/digsite", "weak/shared" }, Prefabs(ExtendedSubComplex.All));

            // After a full populate, asking for a small weak gate for Refinery returns the shared
            // prefab.
            pooled.PopulateFullResourceArrays();
            Assert.Equal("weak/shared", pooled.GetWeakGate(LG_GateType.Small, ExtendedSubComplex.Refinery).name);

            // A full populate alone also loads the elevator shafts.
            var withShaft = Block(Expedition.Complex.Expedition_Start);
            // The shaft entry is loaded by the full populate alone, with no other call needed.
            withShaft.ElevatorShafts_1x1.Add(new ResourceData { Prefab = "shaft/elevator", SubComplex = Expedition.SubComplex.All });
            Assert.True(MultiComplexResourceSetDataBlock.TryGet(withShaft, out pooled));
            pooled.PopulateFullResourceArrays();
            Assert.Equal("shaft/elevator", pooled.GetElevatorTile().name);
        }

        [Fact]
        public void GateOnAnExpeditionStartLevelGetsItsDoorFromThePool()
        {
            // Adding LG_WeakDoor to the loaded "weak/shared" prefab makes its instantiated clone a
            // weak door.
            AssetShardManager.GetLoadedAsset<GameObject>("weak/shared", false).AddComponent<LG_WeakDoor>();
            Load(Block(Expedition.Complex.Expedition_Start));
            var gate = BuildWeakGate();
            Builder.BuildSeedRandom = new SeededRandom(7);
            Assert.True(LG_Factory.BuildJobs());
            // The build draws one open roll; its other draws pick the door.
            var expected = new System.Random(7);
            // Seed 7 is replayed: the build is expected to use exactly three draws, so the fourth
            // value must equal the builder's next one.
            for (int i = 0; i < 3; i++)
            {
                expected.NextDouble();
            }
            Assert.Equal((float)expected.NextDouble(), Builder.BuildSeedRandom.Value("next"));

            Assert.True(gate.m_wasProcessed);
            var door = Assert.IsType<LG_WeakDoor>(gate.SpawnedDoor);
            // A weak door comes from the pool of the sub-complex the gate links from.
            Assert.Equal("weak/shared(Clone)", door.gameObject.name);
            // The door is parented under the gate and linked to it, and the gate's course portal
            // points at the door.
            Assert.Same(gate.transform, door.transform.parent);
            Assert.Same(gate, door.m_gate);
            Assert.Same(door, gate.CoursePortal.m_door);
        }

        [Fact]
        public void OtherComplexTypesAreLeftToTheGame()
        {
            // A Mining set is not pooled: only the mining bundle loads, and the gate is processed
            // without receiving a door.
            var block = Block(Expedition.Complex.Mining);
            Assert.False(MultiComplexResourceSetDataBlock.TryGet(block, out _));
            Load(block);
            var gate = BuildWeakGate();
            Assert.True(LG_Factory.BuildJobs());

            Assert.Equal(new[] { AssetBundleName.COMPLEX_MINING }, AssetShardManager.m_loadedBundles);
            Assert.True(gate.m_wasProcessed);
            Assert.Null(gate.SpawnedDoor);
        }

        [Fact]
        public void UnmatchedComplexTypeStartsNoLoad()
        {
            // Complex type ALL matches nothing. The job starts but never finishes, so BuildJobs
            // returns false and no bundle loads.
            var job = Load(Block(Expedition.Complex.ALL));
            Assert.False(LG_Factory.BuildJobs());
            Assert.True(job.m_loadingStarted);
            Assert.False(job.m_loadingDone);
            Assert.Empty(AssetShardManager.m_loadedBundles);

            // Let the stalled job go so the factory is free for other tests.
            job.m_loadingDone = true;
            // With the job marked done, the queue drains and BuildJobs returns true.
            Assert.True(LG_Factory.BuildJobs());
        }
    }
}
