using ElroMex;
using Example;
using Unity.Entities;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Enemy AI jobs: sight, alert and the targets they lead to, ranks around a target, paths across platforms.</summary>
    public class AiJobTests
    {
        [Fact]
        public void AGuardFacingThePlayerNoticesHimAndRaisesTheAlert()
        {
            TestHost.Load(() =>
            {
                GameLevel.Solid("Ground", new Vector2(0, -1), new Vector2(40, 2), ProjectSettings.Default);
                Prefabs.Player(new Vector3(0, 0));
                Prefabs.FootmanAt("Guard", new Vector3(-4, 0), 0.1f, 1, false).GetComponentInChildren<PatrolComponent>().enabled = false;
                GameLevel.Navigation(-10, 1, 10, 12);
            });
            GameObjectEntity guard = Host.Find("Guard").GetComponentInChildren<GameObjectEntity>();
            GameObjectEntity player = Host.Find("Player").GetComponentInChildren<GameObjectEntity>();
            EntityManager em = guard.EntityManager;
            for (int i = 0; i < 300 && !em.HasComponent<TargetData>(guard.Entity); i++) TestHost.Frames(1);
            Assert.Equal(player.Entity, em.GetComponentData<TargetData>(guard.Entity).Value);
            Assert.True(em.HasComponent<AlertStateData>(guard.Entity));
        }

        [Fact]
        public void TwoFootmenInATwoByTwoFormationHoldTheirRanks()
        {
            Enemy[] guards = new Enemy[2];
            Character player = null;
            TestHost.Load(() =>
            {
                GameLevel.Solid("Ground", new Vector2(0, -1), new Vector2(40, 2), ProjectSettings.Default);
                player = Prefabs.Player(new Vector3(0, 0)).GetComponentInChildren<Character>();
                for (int i = 0; i < 2; i++)
                {
                    guards[i] = Prefabs.FootmanAt("Guard " + i, new Vector3(-5 - i, 0), 0.1f, 1, false).GetComponentInChildren<Enemy>();
                    guards[i].GetComponent<PatrolComponent>().enabled = false;
                    guards[i].gameObject.AddComponent<RankComponent>().Value = new RankData(-1, -1, RankFormation.TwoByTwo, 9);
                }
            });
            EntityManager em = guards[0].GetComponent<GameObjectEntity>().EntityManager;
            foreach (Enemy guard in guards) guard.SetTarget(player);
            for (int f = 0; f < 60; f++)
            {
                TestHost.Frames(1);
                for (int i = 0; i < 2; i++)
                    Assert.Equal(i, em.GetComponentData<RankData>(guards[i].GetComponent<GameObjectEntity>().Entity).row);
            }
            // The nearer one steps to the front row, the other to the back: they no longer overlap.
            Assert.True(guards[0].Footing < -0.5f && guards[1].Footing > 0.5f);
        }

        /// <summary>Five steps, each 10 wide and 1 lower than the last: the footman on the top one is four links from the player
        /// on the bottom one, more than NavigationSystem searches itself, so its first link comes from the baked path table.</summary>
        [Fact]
        public void AnEnemyFourPlatformsAwayTakesTheFirstLinkOfItsRouteAndReachesItsTarget()
        {
            Character player = null;
            Enemy guard = null;
            TestHost.Load(() =>
            {
                for (int s = 0; s < 5; s++)
                    GameLevel.Solid("Step " + s, new Vector2(5 + 10 * s, 3 - s), new Vector2(10, 2), ProjectSettings.Default);
                player = Prefabs.Player(new Vector3(46, 0)).GetComponentInChildren<Character>();
                guard = Prefabs.FootmanAt("Guard", new Vector3(2, 4), 0.1f, 1, false).GetComponentInChildren<Enemy>();
                guard.GetComponent<PatrolComponent>().enabled = false;
                GameLevel.Navigation(0.5f, 0.5f, 50, 12);
            });
            Entity g = guard.GetComponent<GameObjectEntity>().Entity, p = player.GetComponent<GameObjectEntity>().Entity;
            EntityManager em = guard.GetComponent<GameObjectEntity>().EntityManager;
            guard.SetTarget(player);
            for (int i = 0; i < 60 && !em.HasComponent<TravelData>(g); i++) TestHost.Frames(1);
            // The first link lands on the second step (x 10 to 20), not on the step before the player's.
            Assert.InRange(NavigationDataGenerator.instance.GetTile(em.GetComponentData<TravelData>(g).dest).point.x, 10, 20);
            for (int i = 0; i < 900 && em.GetComponentData<LocationData>(g).platformId != em.GetComponentData<LocationData>(p).platformId; i++) TestHost.Frames(1);
            Assert.Equal(em.GetComponentData<LocationData>(p).platformId, em.GetComponentData<LocationData>(g).platformId);
            Assert.InRange(guard.transform.position.x, 40, 50);
        }
    }
}
