using ElroMex;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The AI's systems as the World runs them each frame.</summary>
    public class EntitySystemTests
    {
        static EntityManager NewWorld()
        {
            EngineLoop.Reset();
            World.DisposeAllWorlds();
            return World.Initialize(typeof(MoraleAuraSystem).Assembly).EntityManager;
        }

        static Entity Listener(EntityManager em, float x, TEAM team)
        {
            Entity e = em.CreateEntity();
            em.AddComponentData(e, new MoraleData { Value = 50 });
            em.AddComponentData(e, new Position { Value = new float3(x, 0, 0) });
            em.AddComponentData(e, new SimpleLineOfSightData { distance = 5 });
            em.AddSharedComponentData(e, new TeamData(team));
            return e;
        }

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

            for (int i = 0; i < 60; i++) EngineLoop.RunFrame();

            Assert.Equal(50.5f, em.GetComponentData<MoraleData>(mate).Value);
            Assert.Equal(50f, em.GetComponentData<MoraleData>(dead).Value);
            Assert.Equal(50f, em.GetComponentData<MoraleData>(foe).Value);
            Assert.Equal(50f, em.GetComponentData<MoraleData>(far).Value);
        }
    }
}
