/*
 * Builds small platform levels, steps them frame by frame, and checks the entity components the
 * enemy AI adds, removes or changes. Each test builds its level inside TestHost.Load (solid
 * ground, the player, footmen, then GameLevel.Navigation last) and reads results through the
 * EntityManager of a footman's GameObjectEntity. The helpers Scene, Footman and Entity are shared
 * by most tests; Scene also runs ten settling frames before returning, so each test starts from a
 * settled level. Most waits step one frame at a time until a component appears, with a frame cap
 * so that a failing case ends in a failed assertion rather than looping forever. TestHost.Logged
 * captures what is printed during a block, so tests can also assert that no error or exception was
 * logged.
 */
using ElroMex;
using Example;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Enemy AI jobs: the virtual stick, stance loadouts, sight, hearing, search and chase, ranks around a target,
    /// paths across platforms, minions' leash.</summary>
    public class AiJobTests
    {
        [Fact]
        public void AGuardFacingThePlayerNoticesHimAndRaisesTheAlert()
        {
            TestHost.Load(() =>
            {
                GameLevel.Solid("Ground", new Vector2(0, -1), new Vector2(40, 2), ProjectSettings.Default);
                Prefabs.Player(new Vector3(0, 0));
                // This test calls FootmanAt directly instead of the Footman helper, so it uses its
                // own third argument (0.1 instead of 6). The guard's patrol is switched off so
                // that he stays 4 units left of the player, who stands at 0.
                Prefabs.FootmanAt("Guard", new Vector3(-4, 0), 0.1f, 1, false).GetComponentInChildren<PatrolComponent>().enabled = false;
                GameLevel.Navigation(-10, 1, 10, 12);
            });
            GameObjectEntity guard = Host.Find("Guard").GetComponentInChildren<GameObjectEntity>();
            GameObjectEntity player = Host.Find("Player").GetComponentInChildren<GameObjectEntity>();
            EntityManager em = guard.EntityManager;
            // The loop runs at most 300 frames and stops as soon as the guard holds a TargetData.
            // If the guard never notices the player, the assertions below fail instead of the test
            // hanging.
            for (int i = 0; i < 300 && !em.HasComponent<TargetData>(guard.Entity); i++) TestHost.Frames(1);
            Assert.Equal(player.Entity, em.GetComponentData<TargetData>(guard.Entity).Value);
            Assert.True(em.HasComponent<AlertStateData>(guard.Entity));
        }

        /// <summary>The listener stands beyond sight of the player; the player stands still while the guard closes in.</summary>
        [Fact]
        public void AGuardWhoNoticesThePlayerCallsOutWhereHeStandsAndKeepsHisHeading()
        {
            Enemy guard = null, listener = null;
            Character player = Scene(0, () =>
            {
                // The guard stands 4 units from the player at x 0, and the listener stands 15
                // units from him. Only the guard is meant to see the player.
                guard = Footman("Guard", -4);
                listener = Footman("Listener", -15);
            });
            // The player's body rests, as the engine's sleeping bodies do, so he stays exactly where he is.
            player.GetComponentInParent<Rigidbody2D>().simulated = false;
            Entity g = Entity(guard, out EntityManager em), l = Entity(listener, out _);
            // The loop waits up to 300 frames for the listener to be given an ObjectiveData. The
            // next lines check that the guard has a target and that the objective's x matches the
            // player's to one decimal place. Because the player's body no longer moves, his x is
            // still the x the guard saw.
            for (int i = 0; i < 300 && !em.HasComponent<ObjectiveData>(l); i++) TestHost.Frames(1);
            Assert.True(em.HasComponent<TargetData>(g));
            Assert.Equal(player.transform.position.x, em.GetComponentData<ObjectiveData>(l).Position.x, 1);
            // For 30 more frames, the x of the Direction stored in the guard's last known location
            // must stay a number each frame.
            for (int i = 0; i < 30; i++)
            {
                TestHost.Frames(1);
                Assert.False(float.IsNaN(em.GetComponentData<LastKnownTargetLocationData>(g).Direction.x));
            }
        }

        /// <summary>A stranger of the third team stands between the guard and the player.</summary>
        [Fact]
        public void AGuardSeeingFoesOfTwoTeamsTargetsTheNearerOnce()
        {
            Enemy guard = null, stranger = null;
            EntityManager em = null;
            Entity g = default;
            string log = TestHost.Logged(() =>
            {
                Scene(0, () =>
                {
                    // The guard opens his eyes once the scene has settled.
                    guard = Footman("Guard", -4);
                    // The guard's sight component is off while the scene is built and is switched
                    // on only after the entity has been fetched. That way, the stranger and the
                    // player are both in place the first time the guard looks.
                    guard.GetComponent<SimpleLineOfSightComponent>().enabled = false;
                    stranger = Footman("Stranger", -2);
                    // Switching the stranger to NEUTRAL puts a member of a third team at x -2,
                    // which is 2 units from the guard. The player at x 0 is 4 units from the
                    // guard, so the stranger is the nearer of the two.
                    stranger.GetComponent<TeamComponent>().Value = new TeamData(TEAM.NEUTRAL);
                });
                g = Entity(guard, out em);
                guard.GetComponent<SimpleLineOfSightComponent>().enabled = true;
                // The guard has at most 60 frames to pick a target. The log captured around the
                // whole build must then contain no error line.
                for (int i = 0; i < 60 && !em.HasComponent<TargetData>(g); i++) TestHost.Frames(1);
            });
            Assert.Equal(Entity(stranger, out _), em.GetComponentData<TargetData>(g).Value);
            Assert.DoesNotContain("Error:", log);
        }

        /// <summary>Two footmen fall 8 and 9 units ahead of a third.</summary>
        [Fact]
        public void AGuardSeeingTwoFallenAlliesFarOffGoesToLookWithoutAClash()
        {
            Enemy guard = null;
            Enemy[] fallen = new Enemy[2];
            // With the player at x 40, he is 50 units from the guard, so the guard's reaction can
            // only come from the fallen allies.
            Character player = Scene(40, () =>
            {
                guard = Footman("Guard", -10);
                fallen[0] = Footman("A", -2);
                fallen[1] = Footman("B", -1);
            });
            Entity g = Entity(guard, out EntityManager em);
            string log = TestHost.Logged(() =>
            {
                // Both allies receive a hit equal to their own Health from the player before any
                // frame is stepped, so the guard meets both fallen bodies in the same frames.
                foreach (Enemy e in fallen) e.OnHitReceived(e.Health, 0, Vector2.zero, player);
                TestHost.Frames(20);
            });
            Assert.DoesNotContain("Error:", log);
            Assert.True(em.HasComponent<ObjectiveData>(g));
        }

        [Fact]
        public void AGuardReachedByTwoSoundsInOneFrameGoesToLookWithoutAClash()
        {
            Enemy guard = null;
            Scene(-20, () => guard = Footman("Guard", 0));
            Entity g = Entity(guard, out EntityManager em);
            string log = TestHost.Logged(() =>
            {
                // This creates two sound entities in the same frame, with a range of 20, at x 3
                // and x 4. Both are within reach of the guard at x 0, so he must resolve two
                // sounds in one update.
                for (int i = 0; i < 2; i++)
                    em.AddComponentData(em.CreateEntity(), new SoundNotificationData { Range = 20, Team = TEAM.MONSTER, LastKnownLocation = new LastKnownTargetLocationData { Position = new float2(3 + i, 0) } });
                TestHost.Frames(2);
            });
            Assert.DoesNotContain("Error:", log);
            Assert.True(em.HasComponent<ObjectiveData>(g));
        }

        [Fact]
        public void ALoneGuardRunningAfterThePlayerCallsHimOutInTime()
        {
            Enemy guard = null;
            // The guard at x -44 and the player at x 40 start 84 units apart.
            Character player = Scene(40, () => guard = Footman("Guard", -44));
            // SetTarget hands the guard the player directly, without any sight check. The speech
            // line must then show up in the log within 600 frames.
            guard.SetTarget(player);
            Assert.Contains("NPC_Speech_TargetSighted", TestHost.Logged(() => TestHost.Frames(600)));
        }

        /// <summary>Minions of a footman of their team, one beside him and one beyond its 8 unit leash, lose him.</summary>
        [Fact]
        public void MinionsWhoseMasterIsDestroyedAreReleased()
        {
            Enemy master = null;
            Scene(40, () =>
            {
                master = Footman("Master", -20);
                // The master is moved to the MONSTER team, so the minions below belong to his
                // team.
                master.GetComponent<TeamComponent>().Value = new TeamData(TEAM.MONSTER);
            });
            Entity m = Entity(master, out EntityManager em);
            Entity[] minions = new Entity[2];
            for (int i = 0; i < 2; i++)
            {
                // The minions spawn at x -18 and x -6, which is 2 and 14 units from the master at
                // x -20. With MaxRange 8, only the second one is beyond the leash.
                Transform minion = Object.Instantiate(Prefabs.Minion, new Vector3(-18 + 12 * i, 0), Quaternion.identity).transform;
                minion.GetComponentInChildren<MinionComponent>().Value = new MinionData { Master = m, MaxRange = 8 };
                minions[i] = Entity(minion.GetComponentInChildren<Enemy>(), out _);
            }
            TestHost.Frames(5);
            Assert.True(em.HasComponent<MinionOutOfRange>(minions[1]));
            // This destroys the footman's root object, not the Enemy component's own object. The
            // minions therefore lose a master whose entity goes away with the whole hierarchy.
            Object.Destroy(master.transform.parent.gameObject);
            string log = TestHost.Logged(() => TestHost.Frames(10));
            Assert.DoesNotContain("Exception:", log);
            // Neither minion may keep a MinionData after the master is gone, and no exception may
            // be logged while they are released.
            Assert.All(minions, e => Assert.False(em.HasComponent<MinionData>(e)));
        }

        /// <summary>The guard chases a minion that is then destroyed, as an unsummoned one is.</summary>
        [Fact]
        public void AGuardWhoseTargetIsDestroyedDropsIt()
        {
            Enemy guard = null;
            Scene(40, () => guard = Footman("Guard", -20));
            Entity g = Entity(guard, out EntityManager em);
            GameObject minion = Object.Instantiate(Prefabs.Minion, new Vector3(-16, 0), Quaternion.identity);
            // Two frames pass before targeting, so the minion's entity exists before the guard is
            // pointed at it.
            TestHost.Frames(2);
            guard.SetTarget(minion.GetComponentInChildren<Character>());
            TestHost.Frames(5);
            // Object.Destroy only queues the object until the end of the frame. Because of that,
            // the next five frames are logged to see how the guard reacts once the minion is
            // really gone.
            Object.Destroy(minion);
            string log = TestHost.Logged(() => TestHost.Frames(5));
            Assert.DoesNotContain("Exception:", log);
            Assert.False(em.HasComponent<TargetData>(g));
        }

        [Fact]
        public void AGuardFarBehindAnotherChasingTheSameFoeIsNotStackedWithHim()
        {
            Enemy near = null, far = null;
            Character player = Scene(0, () =>
            {
                near = Footman("Near", -3);
                far = Footman("Far", -10);
            });
            Entity f = Entity(far, out EntityManager em);
            // Both guards get the same target. The far guard at x -10 stands 7 units behind the
            // near one at x -3.
            near.SetTarget(player);
            far.SetTarget(player);
            TestHost.Frames(3);
            // After three frames, the far guard's row is still -1, the value the formation test
            // below gives a RankData before any rank has been handed out.
            Assert.Equal(-1, em.GetComponentData<RankData>(f).row);
        }

        [Fact]
        public void TwoFootmenInATwoByTwoFormationHoldTheirRanks()
        {
            Enemy[] guards = new Enemy[2];
            Character player = Scene(0, () =>
            {
                for (int i = 0; i < 2; i++)
                {
                    guards[i] = Footman("Guard " + i, -5 - i);
                    // Each guard gets a RankData with row and column -1 in the TwoByTwo formation.
                    // The guard at x -5 is nearer to the player than the guard at x -6.
                    guards[i].gameObject.AddComponent<RankComponent>().Value = new RankData(-1, -1, RankFormation.TwoByTwo, 9);
                }
            });
            EntityManager em = guards[0].GetComponent<GameObjectEntity>().EntityManager;
            foreach (Enemy guard in guards) guard.SetTarget(player);
            // In every one of the 60 frames, guard i must hold row i, so the nearer guard keeps
            // row 0 throughout.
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
                // Step s is centred at x 5 + 10s, so it spans x 10s to 10s + 10. Its top lies at y
                // 4 - s. For example, step 0 spans x 0 to 10 with its top at y 4, and step 4 spans
                // x 40 to 50 with its top at y 0.
                for (int s = 0; s < 5; s++)
                    GameLevel.Solid("Step " + s, new Vector2(5 + 10 * s, 3 - s), new Vector2(10, 2), ProjectSettings.Default);
                // The player stands at x 46 on the last step, and the guard stands at x 2 on the
                // first step.
                player = Prefabs.Player(new Vector3(46, 0)).GetComponentInChildren<Character>();
                guard = Prefabs.FootmanAt("Guard", new Vector3(2, 4), 0.1f, 1, false).GetComponentInChildren<Enemy>();
                guard.GetComponent<PatrolComponent>().enabled = false;
                GameLevel.Navigation(0.5f, 0.5f, 50, 12);
            });
            Entity g = guard.GetComponent<GameObjectEntity>().Entity, p = player.GetComponent<GameObjectEntity>().Entity;
            EntityManager em = guard.GetComponent<GameObjectEntity>().EntityManager;
            guard.SetTarget(player);
            // The guard has up to 60 frames to receive a TravelData. Its dest is a tile index that
            // is resolved through NavigationDataGenerator.
            for (int i = 0; i < 60 && !em.HasComponent<TravelData>(g); i++) TestHost.Frames(1);
            // The first link lands on the second step (x 10 to 20), not on the step before the player's.
            Assert.InRange(NavigationDataGenerator.instance.GetTile(em.GetComponentData<TravelData>(g).dest).point.x, 10, 20);
            // The guard has up to 900 frames to reach the player's platform. The final check
            // places him between x 40 and x 50, which is the last step.
            for (int i = 0; i < 900 && em.GetComponentData<LocationData>(g).platformId != em.GetComponentData<LocationData>(p).platformId; i++) TestHost.Frames(1);
            Assert.Equal(em.GetComponentData<LocationData>(p).platformId, em.GetComponentData<LocationData>(g).platformId);
            Assert.InRange(guard.transform.position.x, 40, 50);
        }

        /// <summary>Ground from x -46 to 46 (and a pit beyond its left end when <paramref name="pit"/>), the player at
        /// <paramref name="playerX"/>, what <paramref name="more"/> adds, and the baked navigation; returns the player.</summary>
        static Character Scene(float playerX, System.Action more, bool pit = false)
        {
            Character player = null;
            TestHost.Load(() =>
            {
                // The ground is centred at (0, -1) and is 92 by 2, so it spans x -46 to 46 with
                // its top at y 0.
                GameLevel.Solid("Ground", new Vector2(0, -1), new Vector2(92, 2), ProjectSettings.Default);
                // The pit is centred at (51, -4) and is 10 by 2, so it spans x 46 to 56 with its
                // top at y -3. That puts it 3 units below the ground, just past the ground's right
                // end. Because of this, the navigation bounds widen from 46 to 56 when the pit is
                // present.
                if (pit) GameLevel.Solid("Pit", new Vector2(51, -4), new Vector2(10, 2), ProjectSettings.Default);
                player = Prefabs.Player(new Vector3(playerX, 0)).GetComponentInChildren<Character>();
                // The caller's objects are added before the navigation is baked, so walls and
                // doors placed in more() become part of the navigation.
                more();
                GameLevel.Navigation(-46, 1, pit ? 56 : 46, 12);
            });
            // Ten frames let the new level settle before the test starts to act on it.
            TestHost.Frames(10);
            return player;
        }

        /// <summary>A footman facing right at x, standing still unless <paramref name="patrol"/>.</summary>
        static Enemy Footman(string name, float x, bool patrol = false, bool cone = false)
        {
            // The third and fourth arguments are fixed at 6 and 1 for every footman built through
            // this helper. The cone argument decides whether the footman gets a vision cone.
            GameObject root = Prefabs.FootmanAt(name, new Vector3(x, 0), 6, 1, cone);
            root.GetComponentInChildren<PatrolComponent>().enabled = patrol;
            return root.GetComponentInChildren<Enemy>();
        }

        static Entity Entity(Component c, out EntityManager em)
        {
            // This reads the GameObjectEntity on the same GameObject as c. It returns that entity
            // and hands back its EntityManager through em.
            GameObjectEntity goe = c.GetComponent<GameObjectEntity>();
            em = goe.EntityManager;
            return goe.Entity;
        }

        [Fact]
        public void AGuardWalksAndFacesByItsVirtualStickAndAThinkingPauseHoldsIt()
        {
            Enemy guard = null;
            Scene(-20, () => guard = Footman("Guard", 0));
            Entity e = Entity(guard, out EntityManager em);
            // The virtual stick is pushed fully to -x. After 30 frames, the guard must have moved
            // more than 1 unit that way and must face that way (FlipX).
            em.SetComponentData(e, new JoystickData { Value = new float2(-1, 0) });
            TestHost.Frames(30);
            Assert.True(guard.transform.position.x < -1);
            Assert.True(guard.FlipX);
            // The ThinkingData is added while the stick is still pushed. Twenty frames later, the
            // position is sampled; over the next 20 frames it must not change beyond two decimal
            // places. The component must be gone by 70 frames after it was added.
            em.AddComponentData(e, new ThinkingData { Duration = 1 });
            TestHost.Frames(20);
            float x = guard.transform.position.x;
            TestHost.Frames(20);
            Assert.Equal(x, guard.transform.position.x, 2);
            TestHost.Frames(30);
            Assert.False(em.HasComponent<ThinkingData>(e));
        }

        [Fact]
        public void AnAlertedGuardTakesItsCombatLoadoutAndGoesBackToIdleAfterTheAlert()
        {
            Enemy guard = null;
            // The guard patrols, so he starts with the IDLE loadout. An AlertStateData with
            // Duration 2 must switch him to WALK within 60 frames.
            Scene(-20, () => guard = Footman("Guard", 0, patrol: true));
            Entity e = Entity(guard, out EntityManager em);
            Assert.Equal((int)e_LoadOut.IDLE, guard.CurrentLoadout);
            em.AddComponentData(e, new AlertStateData { Duration = 2 });
            TestHost.Frames(60);
            Assert.Equal((int)e_LoadOut.WALK, guard.CurrentLoadout);
            // Back on patrol once the alert runs out (a patrol pause at its end may hold it up to 5 s).
            for (int i = 0; i < 600 && guard.CurrentLoadout != (int)e_LoadOut.IDLE; i++) TestHost.Frames(1);
            Assert.False(em.HasComponent<AlertStateData>(e));
            Assert.Equal((int)e_LoadOut.IDLE, guard.CurrentLoadout);
        }

        [Fact]
        public void TheVisionConeBuildsItsMeshAndTargetsThePlayerInsideIt()
        {
            Enemy guard = null;
            Character player = Scene(1.5f, () =>
            {
                guard = Footman("Guard", -2, cone: true);
                // With the line-of-sight component off, only the vision cone can have set the
                // target that is checked right after Scene's ten settling frames.
                guard.GetComponent<SimpleLineOfSightComponent>().enabled = false;
            });
            Entity e = Entity(guard, out EntityManager em);
            Assert.Equal(Entity(player, out _), em.GetComponentData<TargetData>(e).Value);
            // Eight rays of the 60 degree, 5 unit cone fan out from the guard: 9 vertices, 7 triangles.
            Mesh mesh = guard.transform.Find("Vision Cone").GetComponent<MeshFilter>().mesh;
            Assert.Equal(9, mesh.vertices.Length);
            Assert.Equal(21, mesh.triangles.Length);
            // The first ray sits at +30 degrees, the upper edge of the 60 degree cone. With length
            // 5, it ends at 5·cos 30° = 4.330 and 5·sin 30° = 2.5. The 21 triangle indices are the
            // 7 triangles times 3.
            Assert.Equal(4.330f, mesh.vertices[1].x, 3);
            Assert.Equal(2.5f, mesh.vertices[1].y, 3);
        }

        [Fact]
        public void AGuardThatLosesSightOfThePlayerGoesWhereHeWasAndSearchesOn()
        {
            Enemy guard = null;
            Character player = Scene(5, () =>
            {
                guard = Footman("Guard", -20);
                GameObject door = Designer.Object("Door", null, typeof(GameObjectEntity), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Door));
                // The door's box is 0.5 wide and 3 tall. It is raised by half its height, so it
                // stands on the door's origin instead of straddling it.
                door.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 3);
                door.GetComponent<BoxCollider2D>().offset = new Vector2(0, 1.5f);
            }, pit: true);
            Entity e = Entity(guard, out EntityManager em);
            // The shut door between them hides the player from the guard chasing him.
            guard.SetTarget(player);
            // The guard has up to 300 frames to trade his target for an objective. That objective
            // must sit at the x of the last known location, to two decimals.
            for (int i = 0; i < 300 && !em.HasComponent<ObjectiveData>(e); i++) TestHost.Frames(1);
            Assert.False(em.HasComponent<TargetData>(e));
            LastKnownTargetLocationData seen = em.GetComponentData<LastKnownTargetLocationData>(e);
            Assert.Equal(seen.Position.x, em.GetComponentData<ObjectiveData>(e).Position.x, 2);
            // The player steals away unseen; at the spot the guard picks a neighbouring platform (the pit) to search.
            Input.SetAxis("L_XAxis_1", 0.5f);
            // The player's axis is held at 0.5 until the guard's last known platform changes, for
            // at most 300 frames. The axis is then released.
            for (int i = 0; i < 300 && em.GetComponentData<LastKnownTargetLocationData>(e).Location.platformId == seen.Location.platformId; i++) TestHost.Frames(1);
            Input.SetAxis("L_XAxis_1", 0);
            // The guard must stand within 2 units of the spot where he lost the player, still with
            // no target, and must have moved his search to another platform.
            Assert.InRange(guard.transform.position.x, seen.Position.x - 2, seen.Position.x + 2);
            Assert.False(em.HasComponent<TargetData>(e));
            Assert.NotEqual(seen.Location.platformId, em.GetComponentData<LastKnownTargetLocationData>(e).Location.platformId);
        }

        [Fact]
        public void ARunningFootstepSendsAGuardToLookAndTwoChasingGuardsCallItToThePlayer()
        {
            Enemy guard = null, a = null, b = null;
            Character player = Scene(0, () =>
            {
                // A wall the guard behind it can neither see nor walk through.
                GameLevel.Solid("Wall", new Vector2(-4, 10), new Vector2(1, 20), ProjectSettings.Default);
                guard = Footman("Guard", -6);
                a = Footman("Chaser A", 42);
                b = Footman("Chaser B", 43);
            });
            Entity e = Entity(guard, out EntityManager em);
            // The first Hold runs the player with the axis at 1, and the guard must then hold a
            // GOTO objective. Its x must lie between 0 and where the player now stands.
            TestHost.Hold("L_XAxis_1", 1, 25);
            ObjectiveData heard = em.GetComponentData<ObjectiveData>(e);
            Assert.True((heard.Type & OBJECTIVETYPE.GOTO) != 0);
            Assert.InRange(heard.Position.x, 0f, player.transform.position.x);
            // The player stalks on silently; the two guards sent after him call out where he is.
            TestHost.Hold("L_XAxis_1", 0.5f, 30);
            a.SetTarget(player);
            b.SetTarget(player);
            // The guard has up to 600 frames for his objective to move at least 1 unit past the
            // heard spot. That happens through the two chasers, who start more than 40 units from
            // the guard. The objective must then match the player's x to one decimal.
            for (int i = 0; i < 600 && em.GetComponentData<ObjectiveData>(e).Position.x < heard.Position.x + 1; i++) TestHost.Frames(1);
            Assert.Equal(player.transform.position.x, em.GetComponentData<ObjectiveData>(e).Position.x, 1);
        }

        [Fact]
        public void TwoChasingGuardsKeepTheirCombatDistanceInTwoRanks()
        {
            Enemy a = null, b = null;
            Character player = Scene(0, () =>
            {
                // No movelists: they only close in.
                a = Footman("Guard A", -8);
                b = Footman("Guard B", -10);
                // With both movelists off, the guards can only close in. The distances measured
                // after 240 frames therefore come from their ranks alone.
                a.GetComponent<MovelistComponent>().enabled = b.GetComponent<MovelistComponent>().enabled = false;
            });
            a.SetTarget(player);
            b.SetTarget(player);
            TestHost.Frames(240);
            float front = player.transform.position.x - a.transform.position.x, back = player.transform.position.x - b.transform.position.x;
            // The front guard must stand 1.5 to 2.25 units from the player. The back guard must
            // stand at least 0.1 farther than the front guard but still within 2.25, and their
            // SortingOrder values must differ.
            Assert.InRange(front, 1.5f, 2.25f);
            Assert.InRange(back, front + 0.1f, 2.25f);
            Assert.NotEqual(a.SortingOrder, b.SortingOrder);
        }
    }
}
