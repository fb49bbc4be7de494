using ElroMex;
using Example;
using Unity.Entities;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary>The player's own jobs (pause, guard, transform, ladder, death, throw, summon), as the example lays them out.</summary>
    public class PlayerJobTests
    {
        Character m_Player, m_Footman;

        /// <summary>Ground, the player at the origin and, optionally, a footman (not patrolling) at <paramref name="footmanX"/>.</summary>
        void Scene(float? footmanX = null, float facing = -1, System.Action more = null)
        {
            Time.timeScale = 1;
            m_Footman = null;
            TestHost.Load(() =>
            {
                GameLevel.Solid("Ground", new Vector2(0, -1), new Vector2(40, 2), ProjectSettings.Default);
                m_Player = Prefabs.Player(new Vector3(0, 0)).GetComponentInChildren<Character>();
                if (footmanX is float x)
                {
                    m_Footman = Prefabs.FootmanAt("Footman", new Vector3(x, 0), 0.1f, facing, false).GetComponentInChildren<Character>();
                    m_Footman.GetComponent<PatrolComponent>().enabled = false;
                }
                more?.Invoke();
            });
            TestHost.Frames(30);
        }

        [Fact]
        public void StartPausesTheGameAndStartOrContinueResumesIt()
        {
            Scene(more: () => Designer.Object("EventSystem", null, typeof(EventSystem)));
            TestHost.Press("Start_1");
            GameObject menu = Host.Find("Continue")?.transform.parent.gameObject;
            Assert.True(menu != null && menu.activeInHierarchy);
            Assert.Equal(0, Time.timeScale);
            TestHost.Press("Start_1");
            Assert.False(menu.activeInHierarchy);
            Assert.Equal(1, Time.timeScale);

            TestHost.Press("Start_1");
            Assert.Equal(0, Time.timeScale);
            Assert.True(EventSystem.Click(Host.Find("Continue")));
            Assert.False(menu.activeInHierarchy);
            Assert.Equal(1, Time.timeScale);
        }

        /// <summary>A footman behind the player's left notices him and swings; the player faces him and, if
        /// <paramref name="guard"/>, holds RB as the swing starts. Returns the health the swing took.</summary>
        float TakeASwing(bool guard, float health = 40)
        {
            Scene(-4f, 1, () => { m_Player.m_Health = health; GameLevel.Navigation(-10, 1, 10, 12); });
            Input.SetAxis("L_XAxis_1", -1);
            TestHost.Frames(2);
            Input.SetAxis("L_XAxis_1", 0);
            int swing = -1;
            for (int i = 0; i < 400 && (swing < 0 || i < swing + 60); i++)
            {
                TestHost.Frames(1);
                AnimatorStateInfo s = m_Footman.CurrentAnimationState();
                if (swing < 0 && (s.IsName("Attack 1") || s.IsName("Heavy Attack")))
                {
                    swing = i;
                    Input.SetButton("RB_1", guard);
                }
            }
            Input.SetButton("RB_1", false);
            Assert.True(swing >= 0);
            return health - m_Player.Health;
        }

        [Fact]
        public void GuardingWithRBBlocksAFootmansSwing()
        {
            float unguarded = TakeASwing(false);
            float guarded = TakeASwing(true);
            Assert.True(unguarded > 0);
            Assert.Equal(0, guarded);
        }

        [Fact]
        public void AKillingBlowBringsUpTheDeathScreen()
        {
            TakeASwing(false, 2);
            GameObject death = Host.Find("Death");
            Assert.True(m_Player.Health <= 0);
            int i = 0;
            while (i++ < 600 && !death.activeInHierarchy) TestHost.Frames(1);
            Assert.True(death.activeInHierarchy);
        }

        [Fact]
        public void WithExperienceMorphTurnsThePrisonerIntoTheMonster()
        {
            Scene(1.2f, -1);
            TestHost.Press("Morph");
            TestHost.Frames(100);
            Assert.Equal(0, m_Player.CurrentLoadout);
            m_Footman.m_Health = 1;
            TestHost.Press("X_1");
            TestHost.Frames(60);
            Assert.Equal(1, m_Player.CurrentXP);
            TestHost.Press("Morph");
            TestHost.Frames(100);
            Assert.Equal(1, m_Player.CurrentLoadout);
        }

        [Fact]
        public void HoldingTheStickOnALadderClimbsIt()
        {
            Scene(more: () => GameLevel.Ladder(1));
            Transform player = m_Player.transform.parent;
            float y = player.position.y;
            Input.SetAxis("L_YAxis_1", 1);
            TestHost.Frames(65);
            Input.SetAxis("L_YAxis_1", 0);
            Assert.True(player.position.y > y + 2);
        }

        [Fact]
        public void ThrowingARockHurtsTheCharacterItHits()
        {
            Scene(4f, 1);
            float health = m_Footman.Health;
            TestHost.Press("Special_3");
            TestHost.Frames(60);
            Assert.True(m_Footman.Health < health);
        }

        [Fact]
        public void AThrownRockIsGoneAfterItStops()
        {
            Scene();
            TestHost.Press("Special_3");
            TestHost.Frames(30);
            Projectile rock = Assert.Single(Object.FindObjectsOfType<Projectile>());
            TestHost.Frames(600);
            Assert.True(rock == null);
        }

        [Fact]
        public void GuardingWithRBBreaksARockThrownAtTheFront()
        {
            Scene(8f, 1);
            Input.SetButton("RB_1", true);
            TestHost.Frames(10);
            Object.Instantiate(Prefabs.Rock, new Vector3(4, 1), Quaternion.identity).GetComponent<Projectile>().Fire(m_Footman, Vector2.left, ProjectSettings.Hunter);
            TestHost.Frames(30);
            Input.SetButton("RB_1", false);
            Assert.Equal(2, Object.FindObjectsOfType<Projectile>().Length);
            Assert.Equal(m_Player.MaxHealth, m_Player.Health);
        }

        [Fact]
        public void TheMonstersSummonGivesMinionsOfThePlayerThatWalkBackWithinRange()
        {
            Scene(more: () => ((ElroMex.PlayerController)m_Player).m_XpToTransform = 0);
            TestHost.Press("Morph");
            TestHost.Frames(100);
            TestHost.Press("Special_2");
            GameObjectEntity player = m_Player.GetComponent<GameObjectEntity>();
            Assert.NotEmpty(m_Player.Minions);
            foreach (Character minion in m_Player.Minions)
                Assert.Equal(player.Entity, player.EntityManager.GetComponentData<MinionData>(minion.GetComponent<GameObjectEntity>().Entity).Master);
            Transform carried = m_Player.Minions[0].transform.parent;
            carried.position = new Vector3(14, carried.position.y);
            TestHost.Frames(200);
            Assert.True(Mathf.Abs(carried.position.x - m_Player.transform.position.x) < 8);
        }
    }
}
