/*
 * Runs NPC behaviours in simulated time. A villager prefab combines a nav mesh agent, the Npc and
 * handlers for agent movement and off-mesh links. Actions reach a spawned or instantiated villager
 * through an NpcActionSetter. Tests advance time with RunSeconds or RunFrame and check positions
 * along the route. Two tests run their call on a worker task with a five-second wait, so a call
 * that never returns fails the test instead of hanging the run.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Tests
{
    public class NpcTests : EngineTest
    {
        static GameObject Villager() =>
            EngineHost.NewPrefab("Villager", typeof(NavMeshAgent), typeof(Npc), typeof(NpcNavMeshAgentHandler), typeof(WalkingOffMeshLinksHandler));

        static Transform Spot(string name, float x, float z = 0)
        {
            Transform t = new GameObject(name).transform;
            // Spots lie on the y = 0 plane, so their positions compare directly with the
            // villager's.
            t.position = new Vector3(x, 0, z);
            return t;
        }

        [Fact]
        public void SpawnedNpcWalksToAFreeBenchSitsThereThenLeaves()
        {
            NpcUsable bench = Spot("Bench", 5).gameObject.AddComponent<NpcUsable>();
            GoToUnusedUsableNpcAction goToBench = Build<GoToUnusedUsableNpcAction>("GoToBench");
            goToBench.targets = new[] { bench };
            WaitNpcAction sit = Build<WaitNpcAction>("Sit");
            sit.WaitingTime = 2;
            SequenceNpcAction visit = Build<SequenceNpcAction>("Visit");
            // The sequence walks to the bench, waits two seconds there, then despawns, which sets
            // the timings checked below.
            visit.sequence = new NpcAction[] { goToBench, sit, Build<DespawnNpcAction>("Leave") };
            NpcActionSetter setter = Build<NpcActionSetter>("Setter");
            setter.action = visit;
            NpcSpawner gate = Build<NpcSpawner>("Gate");
            gate.npcPrefab = new[] { Villager().GetComponent<Npc>() };
            // Each spawned NPC is passed to the setter, which hands it the visit sequence.
            EngineHost.AddPersistentListener(gate.onNpcSpawned, setter.SetNpcAction);
            foreach (Component c in new Component[] { goToBench, sit, visit, setter, gate })
                c.gameObject.SetActive(true);

            gate.SpawnNpc();
            EngineHost.RunSeconds(1);
            Npc villager = bench.CurrentUser;
            Assert.NotNull(villager);
            // After one second the villager has claimed the bench but is still walking, between x
            // 3 and 4 on its way to x 5.
            Assert.InRange(villager.transform.position.x, 3f, 4f);

            EngineHost.RunSeconds(1);
            // By two seconds it stands on the bench, and the two-second wait leaves it there at
            // three seconds.
            Assert.Equal(bench.transform.position, villager.transform.position);
            EngineHost.RunSeconds(1);
            // Unity's overloaded == makes a destroyed object compare equal to null, which is how
            // the despawn at four seconds is seen.
            Assert.True(villager != null);
            EngineHost.RunSeconds(1);
            Assert.True(villager == null);
        }

        [Fact]
        public void SpawnerWithOnlyEmptySlotsSpawnsNothing()
        {
            NpcSpawner gate = Build<NpcSpawner>("Gate");
            // With only null slots, SpawnNpc must return and raise no onNpcSpawned.
            gate.npcPrefab = new Npc[] { null, null };
            gate.gameObject.SetActive(true);
            int spawned = 0;
            gate.onNpcSpawned.AddListener(n => spawned++);

            // Wait(5000) returns false if SpawnNpc is still running after five seconds.
            Assert.True(Task.Run(gate.SpawnNpc).Wait(5000), "SpawnNpc never returned");
            Assert.Equal(0, spawned);
        }

        [Fact]
        public void NpcFirstInAQueueWithNoBenchWaitsThereWithoutFreezingTheGame()
        {
            GoToUnusedUsableNpcAction goToBench = Build<GoToUnusedUsableNpcAction>("GoToBench");
            GoToQueueNpcAction queue = Build<GoToQueueNpcAction>("Queue");
            queue.targetSource = goToBench;
            // Front is at x 2 and Back at x 4; with no bench for the target source, the lone NPC
            // is first in the queue and must stop at Front.
            queue.queueSpot = new[] { Spot("Front", 2), Spot("Back", 4) };
            NpcActionSetter setter = Build<NpcActionSetter>("Setter");
            setter.action = queue;
            foreach (Component c in new Component[] { goToBench, queue, setter })
                c.gameObject.SetActive(true);
            Npc villager = Object.Instantiate(Villager()).GetComponent<Npc>();

            Assert.True(Task.Run(() => { setter.SetNpcAction(villager); EngineHost.RunSeconds(2); }).Wait(5000), "the game froze");
            Assert.Equal(new Vector3(2, 0, 0), villager.transform.position);
        }

        [Fact]
        public void NpcCrossesALinkOnItsWayThenWalksOnToItsTarget()
        {
            OffMeshLink bridge = new GameObject("Bridge").AddComponent<OffMeshLink>();
            bridge.startTransform = Spot("Near", 3);
            // The link ends at z 2, off the straight line to the market at z 0, so the largest z
            // seen shows whether the link was used.
            bridge.endTransform = Spot("Far", 6, 2);
            GoToTargetNpcAction goToMarket = Build<GoToTargetNpcAction>("GoToMarket");
            goToMarket.target = Spot("Market", 10);
            NpcActionSetter setter = Build<NpcActionSetter>("Setter");
            setter.action = goToMarket;
            goToMarket.gameObject.SetActive(true);
            setter.gameObject.SetActive(true);
            Npc villager = Object.Instantiate(Villager()).GetComponent<Npc>();

            setter.SetNpcAction(villager);
            float farthestAside = 0;
            // The maximum z is sampled every frame because the villager returns to z 0 at the
            // market; 300 frames must cover the whole trip.
            for (int frame = 0; frame < 300; frame++)
            {
                EngineHost.RunFrame();
                farthestAside = Mathf.Max(farthestAside, villager.transform.position.z);
            }
            // A value from 1.5 to 2 means the villager reached near the link's far end at z 2 but
            // never went past it.
            Assert.InRange(farthestAside, 1.5f, 2f);
            Assert.Equal(goToMarket.target.position, villager.transform.position);
        }
    }
}
