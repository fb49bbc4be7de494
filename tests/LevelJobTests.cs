using System.Collections.Generic;
using System.Linq;
using ElroMex;
using Example;
using Unity.Entities;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.Designer;

namespace Tests
{
    /// <summary>Death, guard attacks, waves, the alarm bell, terror and the torch's light, laid out as the example's level does.</summary>
    public class LevelJobTests
    {
        Character m_Player;
        WaveManager m_Waves;
        AlarmBell m_Bell;

        /// <summary>Ground, player, the level's camera (its CameraBounds hides far spawners), an optional guard, and
        /// optionally a bell with its reinforcements (one wave of two footmen) as GameLevel.Build wires them, and a torch at x 8.</summary>
        void Level(float guardX = float.NaN, bool bell = false, bool waves = false, bool torch = false)
        {
            TestHost.Load(() =>
            {
                GameLevel.Solid("Ground", new Vector2(10, -1), new Vector2(80, 2), ProjectSettings.Default);
                m_Player = Prefabs.Player(new Vector3(0, 0)).GetComponentInChildren<Character>();
                GameObject cam = Object("Main Camera", null, typeof(Camera), typeof(CameraBounds));
                cam.transform.position = new Vector3(0, 2, -10);
                cam.GetComponent<Camera>().orthographic = true;
                cam.GetComponent<Camera>().orthographicSize = 6;
                Set(Object("Effects", null, typeof(EffectSpawner)).GetComponent<EffectSpawner>(), "m_Effects", Prefabs.Effects);
                if (!float.IsNaN(guardX))
                    Prefabs.FootmanAt("Guard", new Vector3(guardX, 0), 0.1f, 1, false).GetComponentInChildren<PatrolComponent>().enabled = false;
                // One spawner in view and one out of sight.
                if (bell || waves)
                    m_Waves = GameLevel.Reinforcements(m_Player, new[] { GameLevel.Spawn("Spawner In View", 8), GameLevel.Spawn("Spawner Hidden", 40) });
                if (bell)
                {
                    m_Bell = GameLevel.Bell(-6);
                    Set(m_Bell, "m_GuardsToAnswerAlarm", m_Waves);
                }
                if (torch)
                    GameLevel.Torch(8, 1.5f);
                GameLevel.Navigation(-12, 1, 44, 12);
            });
        }

        static Enemy[] Spawned() { return UnityEngine.Object.FindObjectsOfType<Enemy>().Where(e => e.transform.parent.name != "Guard").ToArray(); }

        static GameObjectEntity Entity(Component c) { return c.GetComponent<GameObjectEntity>(); }

        [Fact]
        public void AFootmanBroughtToZeroHealthDiesAndLeavesACorpse()
        {
            Level(guardX: 4);
            TestHost.Frames(30);
            Enemy guard = Host.Find("Guard").GetComponentInChildren<Enemy>();
            int alive = Enemy.AliveCount;
            int deaths = 0;
            guard.OnDeath += c => deaths++;
            guard.OnHitReceived(guard.Health, 0, Vector2.zero, m_Player);
            TestHost.Frames(2);
            Assert.Equal(1, deaths);
            Assert.True(Entity(guard).EntityManager.HasComponent<DeceasedData>(Entity(guard).Entity));
            Assert.Equal(LayerMask.NameToLayer("NoCollide"), guard.gameObject.layer);
            TestHost.Frames(360);
            Assert.Equal(alive - 1, Enemy.AliveCount);
            Assert.NotNull(Host.Find("Blood Pool(Clone)"));
        }

        [Fact]
        public void AGuardWithThePlayerInReachSwingsFromItsMovelist()
        {
            Level(guardX: -1.4f);
            TestHost.Frames(5);
            Enemy guard = Host.Find("Guard").GetComponentInChildren<Enemy>();
            guard.SetTarget(m_Player);
            float health = m_Player.Health;
            for (int i = 0; i < 240 && m_Player.Health == health; i++) TestHost.Frames(1);
            Assert.True(m_Player.Health < health);
        }

        [Fact]
        public void AWaveSpawnsOutOfSightAndKillingItFiresWaveComplete()
        {
            List<int> completed = new List<int>();
            int allDone = 0;
            Level(waves: true);
            m_Waves.OnWaveComplete.AddListener(completed.Add);
            m_Waves.OnAllWavesComplete.AddListener(() => allDone++);
            TestHost.Frames(10);
            m_Waves.Begin();
            TestHost.Frames(10);
            Enemy[] wave = Spawned();
            Assert.Equal(2, wave.Length);
            Assert.All(wave, e => Assert.True(e.transform.position.x > 30));
            Assert.Equal(new[] { 0 }, completed);
            foreach (Enemy e in wave) e.OnHitReceived(e.Health, 0, Vector2.zero, m_Player);
            TestHost.Frames(5);
            Assert.Equal(new[] { 0, 1 }, completed);
            Assert.Equal(1, allDone);
        }

        [Fact]
        public void TheAlarmBellRingsAndSendsItsGuardsToIt()
        {
            Level(bell: true);
            TestHost.Frames(10);
            Assert.Empty(Spawned());
            m_Bell.Activate();
            Assert.Equal(Time.time, MoraleSystem.m_LastAlarmSounded);
            TestHost.Frames(45);
            Enemy[] guards = Spawned();
            Assert.Equal(2, guards.Length);
            foreach (Enemy e in guards)
            {
                ObjectiveData o = Entity(e).EntityManager.GetComponentData<ObjectiveData>(Entity(e).Entity);
                Assert.Equal((Vector2)m_Bell.transform.position, (Vector2)o.Position);
                Assert.True((o.Type & OBJECTIVETYPE.GOTO) != 0);
            }
        }

        [Fact]
        public void ATerrifiedGuardRunsToTheAlarmBellAndRingsIt()
        {
            Level(guardX: 4, bell: true);
            TestHost.Frames(10);
            MoraleSystem.m_LastAlarmSounded = Time.time - 30;
            Enemy guard = Host.Find("Guard").GetComponentInChildren<Enemy>();
            EntityManager em = Entity(guard).EntityManager;
            em.AddComponentData(Entity(guard).Entity, new TerrifiedData { Duration = 15 });
            TestHost.Frames(2);
            ObjectiveData run = em.GetComponentData<ObjectiveData>(Entity(guard).Entity);
            Assert.Equal(Entity(m_Bell).Entity, run.Entity);
            Assert.True((run.Type & (OBJECTIVETYPE.GOTO | OBJECTIVETYPE.RAISE_ALARM)) == (OBJECTIVETYPE.GOTO | OBJECTIVETYPE.RAISE_ALARM));
            float rungBefore = MoraleSystem.m_LastAlarmSounded;
            TestHost.Frames(300);
            Assert.InRange(guard.transform.position.x, -8f, -4f);
            Assert.True(MoraleSystem.m_LastAlarmSounded > rungBefore);
        }

        [Fact]
        public void ThePlayerBesideTheLevelsTorchIsMoreVisibleThanAwayFromItAndHisPortraitShowsIt()
        {
            Level(torch: true);
            TestHost.Frames(10);
            EntityManager em = Entity(m_Player).EntityManager;
            Image portrait = Host.Find("Portrait").GetComponent<Image>();
            VISIBILITY away = em.GetComponentData<VisibilityData>(Entity(m_Player).Entity).Value;
            Sprite awayPortrait = portrait.sprite;
            m_Player.transform.position = new Vector3(8, 0);
            TestHost.Frames(10);
            Assert.True(em.GetComponentData<VisibilityData>(Entity(m_Player).Entity).Value > away);
            Assert.NotEqual(awayPortrait, portrait.sprite);
        }
    }
}
