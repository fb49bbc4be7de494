using ElroMex;
using Example;
using Unity.Entities;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Enemy AI jobs: sight, alert and the targets they lead to.</summary>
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
    }
}
