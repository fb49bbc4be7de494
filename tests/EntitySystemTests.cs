/*
 * Drives the game's entity systems frame by frame and checks what they leave in component data: a
 * morale aura's effect on nearby listeners, a patrol's steering and pause, and a character's data
 * copied into its entity. Each test starts from a fresh world, so no system or entity from an
 * earlier test can carry over. It then advances time with EngineLoop.RunFrame or TestHost and
 * reads values back through the EntityManager. Expected values are exact, so a one-frame lag in a
 * system fails an assertion.
 */
using ElroMex;
using Example;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The AI's systems and the character data sync as the World runs them each frame.</summary>
    public class EntitySystemTests
    {
        /// <summary>
        /// Resets the engine loop and disposes every world before building one from the assembly
        /// that holds MoraleAuraSystem, so that assembly's systems run on empty data. Disposing
        /// after initializing would also dispose the new world.
        /// </summary>
        static EntityManager NewWorld()
        {
            EngineLoop.Reset();
            World.DisposeAllWorlds();
            return World.Initialize(typeof(MoraleAuraSystem).Assembly).EntityManager;
        }

        /// <summary>
        /// Makes an entity the aura can reach: morale 50, a position on the x axis, a line-of-sight
        /// distance of 5 and a team shared component. Callers vary only x and team.
        /// </summary>
        static Entity Listener(EntityManager em, float x, TEAM team)
        {
            Entity e = em.CreateEntity();
            em.AddComponentData(e, new MoraleData { Value = 50 });
            em.AddComponentData(e, new Position { Value = new float3(x, 0, 0) });
            em.AddComponentData(e, new SimpleLineOfSightData { distance = 5 });
            em.AddSharedComponentData(e, new TeamData(team));
            return e;
        }

        /// <summary>
        /// A HUNTER aura of range 10 and delta 0.5 sits at the origin, and only the HUNTER ally at
        /// x 3 may gain from it. The dead one is excluded by DeceasedData, the MONSTER one by team
        /// and the one at x 30 by distance, so each of those keeps 50.
        /// </summary>
        [Fact]
        public void AuraWritesReachStorageAndSkipTheDeadOtherTeamsAndTheFar()
        {
            EntityManager em = NewWorld();
            Entity source = em.CreateEntity();
            em.AddComponentData(source, new MoraleAura { Team = TEAM.HUNTER, Range = 10, Delta = 0.5f });
            em.AddComponentData(source, new Position { Value = new float3(0, 0, 0) });
            Entity mate = Listener(em, 3, TEAM.HUNTER);
            Entity dead = Listener(em, 3, TEAM.HUNTER);
            em.AddComponentData(dead, new DeceasedData());
            Entity foe = Listener(em, 3, TEAM.MONSTER);
            Entity far = Listener(em, 30, TEAM.HUNTER);

            // Sixty frames pass before reading, yet the ally must show exactly 50 plus one Delta,
            // 50.5.
            for (int i = 0; i < 60; i++) EngineLoop.RunFrame();

            Assert.Equal(50.5f, em.GetComponentData<MoraleData>(mate).Value);
            Assert.Equal(50f, em.GetComponentData<MoraleData>(dead).Value);
            Assert.Equal(50f, em.GetComponentData<MoraleData>(foe).Value);
            Assert.Equal(50f, em.GetComponentData<MoraleData>(far).Value);
        }
    

        /// <summary>
        /// The guard stays inactive while patrol, joystick, input and team are added, and is
        /// activated once all are in place. Its GameObjectEntity is then read back to reach the
        /// entity; it starts at x 10, y 3.
        /// </summary>
        [Fact]
        public void PatrolSteersToTheEndOfItsRangeTurnsPausesAndWalksBack()
        {
            NewWorld();
            GameObject guard = new GameObject("Guard");
            guard.SetActive(false);
            guard.transform.position = new Vector3(10, 3, 0);
            guard.AddComponent<PatrolComponent>().Value = new PatrolData(4, 1);
            guard.AddComponent<JoystickComponent>();
            guard.AddComponent<InputComponent>();
            guard.AddComponent<TeamComponent>().Value = new TeamData(TEAM.HUNTER);
            guard.SetActive(true);
            GameObjectEntity goe = guard.GetComponent<GameObjectEntity>();
            EntityManager em = goe.EntityManager;
            Entity e = goe.Entity;

            // The origin comes through the command buffer, so the first update does not steer yet.
            EngineLoop.RunFrame();
            Assert.Equal(new float2(10, 3), em.GetComponentData<PatrolOriginData>(e).Value);
            Assert.Equal(0f, em.GetComponentData<JoystickData>(e).Value.x);
            EngineLoop.RunFrame();
            // On the second frame it steers at full stick toward positive x.
            Assert.Equal(1f, em.GetComponentData<JoystickData>(e).Value.x);

            // At 1.5 from the origin the stick eases to 0.75.
            guard.transform.position = new Vector3(11.5f, 3, 0);
            EngineLoop.RunFrame();
            Assert.Equal(0.75f, em.GetComponentData<JoystickData>(e).Value.x);

            // At 2.5 from the origin the guard turns: direction flips to -1, the stick drops to 0,
            // and a pause of 0.5 to 5 seconds begins.
            guard.transform.position = new Vector3(12.5f, 3, 0);
            EngineLoop.RunFrame();
            Assert.Equal(-1f, em.GetComponentData<PatrolData>(e).direction);
            Assert.Equal(0f, em.GetComponentData<JoystickData>(e).Value.x);
            float pause = em.GetComponentData<PausePatrolData>(e).timeRemaining;
            Assert.InRange(pause, 0.5f, 5f);

            // While paused the patrol group skips the guard; the countdown's writes land each frame.
            EngineLoop.RunFrame();
            Assert.True(em.GetComponentData<PausePatrolData>(e).timeRemaining < pause);
            Assert.Equal(0f, em.GetComponentData<JoystickData>(e).Value.x);
            // Waits at most 400 frames for the pause component to go. One more frame is then
            // needed before the guard is steered back at -0.75.
            int frames = 0;
            while (em.HasComponent<PausePatrolData>(e) && frames++ < 400) EngineLoop.RunFrame();
            EngineLoop.RunFrame();
            Assert.Equal(-0.75f, em.GetComponentData<JoystickData>(e).Value.x);
        }

        /// <summary>
        /// The player walks right for 60 frames, then takes a hit of 5 from the guard. Five frames
        /// later the entity's health reads 35, and its Position has passed x 1 and matches the
        /// transform's x to three decimals.
        /// </summary>
        [Fact]
        public void CharacterDataAndPositionFollowThePlayerAfterAMoveAndAHit()
        {
            Character player = null, guard = null;
            TestHost.Load(() =>
            {
                GameLevel.Solid("Ground", new Vector2(0, -1), new Vector2(40, 2), ProjectSettings.Default);
                player = Prefabs.Player(new Vector3(0, 0)).GetComponentInChildren<Character>();
                guard = Prefabs.FootmanAt("Guard", new Vector3(-6, 0), 0.1f, -1, false).GetComponentInChildren<Character>();
            });
            TestHost.Frames(30);
            TestHost.Hold("L_XAxis_1", 1, 60);
            player.OnHitReceived(5, 0, Vector2.zero, guard);
            TestHost.Frames(5);
            GameObjectEntity goe = player.GetComponent<GameObjectEntity>();
            EntityManager em = goe.EntityManager;
            Assert.Equal(35f, em.GetComponentData<CharacterData>(goe.Entity).health);
            float3 position = em.GetComponentData<Position>(goe.Entity).Value;
            Assert.True(position.x > 1);
            Assert.Equal(player.transform.position.x, position.x, 3);
        }
    }
}
