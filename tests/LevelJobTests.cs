/*
 * Builds small levels in code and checks the game's level jobs from input to outcome. Most tests
 * call Level, which loads ground, player and camera plus only the pieces the test asks for. It
 * keeps the player, wave manager and bell in fields for the test body. Time passes through
 * TestHost.Frames, and Spawned tells spawned enemies apart from the placed guard.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BeardedManStudios.Forge.Networking;
using BeardedManStudios.Forge.Networking.Unity;
using Com.LuisPedroFonseca.ProCamera2D;
using ElroMex;
using Example;
using Unity.Entities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Example.Designer;
using Entry = ElroMex.NavigationDataGenerator.Entry;
using Platform = ElroMex.NavigationDataGenerator.Platform;

namespace Tests
{
    /// <summary>Death, guard attacks, waves, the alarm bell and terror, the torch's light, the hunting party, the navigation
    /// bake, analytics, a networked player, and the title's previews and exit, laid out as the example's scenes do.</summary>
    public class LevelJobTests
    {
        /// <summary>
        /// Set on every Level call; a second call replaces the earlier player.
        /// </summary>
        Character m_Player;
        /// <summary>
        /// Assigned only when Level builds waves or a bell; otherwise it keeps what an earlier call
        /// in the same test left.
        /// </summary>
        WaveManager m_Waves;
        AlarmBell m_Bell;

        /// <summary>Ground, player, the level's camera (its CameraBounds hides far spawners), an optional guard, and
        /// optionally a bell with its reinforcements (one wave of two footmen) as GameLevel.Build wires them, a torch at x 8,
        /// and a hunting party (SpawnManager) whose one group sends a footman on the group's timing.</summary>
        void Level(float guardX = float.NaN, bool bell = false, bool waves = false, bool torch = false, SpawnManager.MobSpawner? mobs = null)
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
                // The guard's patrol is switched off so it stays where it was placed.
                if (!float.IsNaN(guardX))
                    Prefabs.FootmanAt("Guard", new Vector3(guardX, 0), 0.1f, 1, false).GetComponentInChildren<PatrolComponent>().enabled = false;
                // One spawner in view and one out of sight.
                Spawner[] spawners = bell || waves || mobs != null ? new[] { GameLevel.Spawn("Spawner In View", 8), GameLevel.Spawn("Spawner Hidden", 40) } : null;
                // The bell answers its alarm with the waves, so either flag builds them;
                // m_TrackOnHUD puts them on the player's HUD.
                if (bell || waves)
                    Set(m_Waves = GameLevel.Reinforcements(m_Player, spawners), "m_TrackOnHUD", true);
                // The group always sends the footman prefab. The party allows 8 live enemies,
                // hunts the player and uses the same two spawners.
                if (mobs is SpawnManager.MobSpawner group)
                {
                    group.enemies = new[] { Prefabs.Footman };
                    SpawnManager hunters = Object("Hunting Party", null, typeof(SpawnManager)).GetComponent<SpawnManager>();
                    hunters.m_MaxLiveEnemies = 8;
                    hunters.m_Target = m_Player;
                    hunters.m_SpawnLocation = spawners;
                    hunters.m_MobSpawner = new[] { group };
                }
                // The bell goes at x -6, and the wave manager answers its alarm.
                if (bell)
                {
                    m_Bell = GameLevel.Bell(-6);
                    Set(m_Bell, "m_GuardsToAnswerAlarm", m_Waves);
                }
                if (torch)
                    GameLevel.Torch(8, 1.5f);
                // The navigation grid is made last, after all solids are placed.
                GameLevel.Navigation(-12, 1, 44, 12);
            });
        }

        /// <summary>
        /// Every Enemy whose parent is not named Guard, which leaves out the guard Level places and
        /// keeps only spawned enemies.
        /// </summary>
        static Enemy[] Spawned() { return UnityEngine.Object.FindObjectsOfType<Enemy>().Where(e => e.transform.parent.name != "Guard").ToArray(); }

        static GameObjectEntity Entity(Component c) { return c.GetComponent<GameObjectEntity>(); }

        /// <summary>
        /// The guard takes a hit equal to its own health. Within two frames OnDeath has fired once,
        /// the entity carries DeceasedData and the body is on the NoCollide layer. Only after 360
        /// more frames has the live count dropped by one and a blood pool appeared.
        /// </summary>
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

        /// <summary>
        /// The guard at x -1.4 stands 1.4 from the player. Once it targets him, frames run one at a
        /// time, for at most 240, until his health first drops.
        /// </summary>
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

        /// <summary>
        /// After Begin, two footmen appear within 10 frames, both beyond x 30, so both come from
        /// the hidden spawner at x 40. OnWaveComplete has already reported 0 before any kill.
        /// Killing both reports 1 and fires OnAllWavesComplete once.
        /// </summary>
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

        /// <summary>
        /// Wave index 0 shows as Wave 1. After the player dies, the test waits up to 600 frames for
        /// Unity to report the HUD destroyed. Wave events raised afterwards must not fail or change
        /// the label, which still reads Wave 1.
        /// </summary>
        [Fact]
        public void AHudGoneWithItsDeadPlayerNoLongerShowsTheWaves()
        {
            Level(waves: true);
            TestHost.Frames(10);
            Lifebar hud = UnityEngine.Object.FindObjectsOfType<Lifebar>().Single();
            m_Waves.OnWaveComplete.Invoke(0);
            Assert.Equal("Wave 1", hud.TimeLabel.text);
            // A second player's HUD sits lower, and his death takes it away.
            hud.Offset(8);
            m_Player.OnHitReceived(m_Player.Health, 0, Vector2.zero, m_Player);
            for (int i = 0; i < 600 && hud != null; i++) TestHost.Frames(1);
            Assert.True(hud == null);
            m_Waves.OnWaveComplete.Invoke(1);
            m_Waves.OnAllWavesComplete.Invoke();
            Assert.Equal("Wave 1", hud.TimeLabel.text);
        }

        [Fact]
        public void TheCamerasBoundsSurroundItAfterAZoom()
        {
            Level();
            TestHost.Frames(2);
            // The bounds are read one frame after the zoom. At size 4 they run from y -2 to 6, so
            // (1, 5) is inside and (1, 7) is outside.
            Camera.main.orthographicSize = 4;
            TestHost.Frames(1);
            // Centred on the camera at (0, 2): 8 high.
            Assert.True(CameraBounds.Instance.Contains(new Vector2(1, 5)));
            Assert.False(CameraBounds.Instance.Contains(new Vector2(1, 7)));
            Assert.Equal(new Vector2(0, 2), CameraBounds.Instance.Bounds.center);
        }

        /// <summary>
        /// No enemy exists before the bell rings. Activate stamps MoraleSystem's alarm time with
        /// the current time in the same frame. 45 frames later, two reinforcements carry a GOTO
        /// objective at the bell's position, compared in x and y only.
        /// </summary>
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

        /// <summary>
        /// The last alarm is dated 30 s back, then the guard gets 15 s of terror. Two frames later
        /// its objective targets the bell's entity with both GOTO and RAISE_ALARM set. After 300
        /// more frames it stands within 2 of the bell at x -6, and the alarm time has moved
        /// forward.
        /// </summary>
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

        /// <summary>
        /// Visibility is read away from the torch at x 8 and again with the player moved onto it.
        /// There the VISIBILITY value must compare higher, and the portrait's sprite must change.
        /// </summary>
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

        [Fact]
        public void TheHuntingPartySpawnsOutOfSightRepeatingFasterUntilItStops()
        {
            // Starting an act resets the count of live enemies, as the menu does.
            Enemy.AliveCount = 0;
            // The group starts 0.5 s in and repeats after 1 s, and the next wait is that times the
            // decay of 0.5. Spawns therefore come about 1 s and then 0.5 s apart, and exactly
            // three appear in 300 frames, 5 s.
            Level(mobs: new SpawnManager.MobSpawner { options = SpawnManager.SPAWN_OPTIONS.START_TIME | SpawnManager.SPAWN_OPTIONS.REPEAT_TIME, timeUntilStart = 0.5f, repeatTime = 1, repeatDecay = 0.5f });
            HashSet<Enemy> seen = new HashSet<Enemy>();
            List<float> times = new List<float>();
            for (int i = 0; i < 300; i++)
            {
                TestHost.Frames(1);
                // seen.Add skips enemies already recorded, so each spawn is timed on the frame it
                // first appears.
                foreach (Enemy e in Spawned().Where(seen.Add))
                {
                    times.Add(Time.time);
                    Assert.True(e.transform.position.x > 30);
                }
            }
            Assert.Equal(3, times.Count);
            Assert.InRange(times[1] - times[0], 0.95f, 1.1f);
            Assert.InRange(times[2] - times[1], 0.45f, 0.6f);
        }

        [Fact]
        public void AMonsterFormHuntingPartyComesOnlyForTheMonsterAndNotPastTheLiveLimit()
        {
            // The count is static and shared with other tests, so it starts from 0 here.
            Enemy.AliveCount = 0;
            // The prisoner is left alone.
            Level(mobs: new SpawnManager.MobSpawner { options = SpawnManager.SPAWN_OPTIONS.MONSTER_FORM });
            TestHost.Frames(30);
            Assert.Empty(Spawned());
            // At the limit of 8 live enemies the monster brings no one more.
            Enemy.AliveCount = 8;
            ((ElroMex.PlayerController)m_Player).m_XpToTransform = 0;
            TestHost.Press("Morph");
            TestHost.Frames(100);
            Assert.Equal(1, m_Player.CurrentLoadout);
            Assert.Empty(Spawned());
            Enemy.AliveCount = 7;
            TestHost.Frames(10);
            Assert.Single(Spawned());
        }

        /// <summary>One row of grid: a bump 0.2 high at its left end, level ground, then a step 1 up running to its end.</summary>
        [Fact]
        public void TheNavigationBakeSplitsAtAStepOnlyAndKeepsThePlatformAtTheGridsEnd()
        {
            // The bump spans x 0 to 1 up to y 0.2, the ground x 1 to 10 with its top at 0, and the
            // step x 10 to 20 with its top at 1. The bump does not split the low row, which keeps
            // ten tiles, and the step's tiles run from 10.5 to 19.5.
            TestHost.Load(() =>
            {
                GameLevel.Solid("Bump", new Vector2(0.5f, 0.1f), new Vector2(1, 0.2f), ProjectSettings.Default);
                GameLevel.Solid("Ground", new Vector2(5.5f, -1), new Vector2(9, 2), ProjectSettings.Default);
                GameLevel.Solid("Step", new Vector2(15, 0), new Vector2(10, 2), ProjectSettings.Default);
                GameLevel.Navigation(0.5f, 2, 20, 3);
            });
            List<Platform> platforms = NavigationDataGenerator.instance.Platforms;
            Assert.Equal(2, platforms.Count);
            Assert.Equal(10, platforms.Single(p => p.tiles.Any(t => t.point.y == 0)).tiles.Count);
            Bounds step = platforms.Single(p => p.tiles.All(t => t.point.y == 1)).bounds;
            Assert.Equal(new Vector3(10.5f, 1), step.min);
            Assert.Equal(new Vector3(19.5f, 1), step.max);
        }

        [Fact]
        public void TheNavigationBakeLinksTheGroundAndAPlatformByJumpFallAndLadder()
        {
            // The ground is solid, and the platform is passable with its top at y 5 from x 13.5 to
            // 17; the ladder at x 13 joins them. Adjacency entries point at platforms by index in
            // Platforms, so both indices are looked up. JUMP and LADDER must lead up, and FALL and
            // LADDER must lead down.
            TestHost.Load(() =>
            {
                GameLevel.Solid("Ground", new Vector2(10, -1), new Vector2(40, 2), ProjectSettings.Default);
                GameLevel.Solid("Platform", new Vector2(15.25f, 4.75f), new Vector2(3.5f, 0.5f), ProjectSettings.PassableTerrain);
                GameLevel.Ladder(13);
                GameLevel.Navigation(-8, 1, 28, 12);
            });
            List<Platform> platforms = NavigationDataGenerator.instance.Platforms;
            Platform ground = platforms.Single(p => p.tiles.All(t => t.point.y == 0 && !t.passable));
            Platform top = platforms.Single(p => p.tiles.All(t => t.point.y == 5 && t.passable));
            int down = platforms.IndexOf(ground), up = platforms.IndexOf(top);
            Assert.Contains(ground.adjacent, e => e.platformIdx == up && e.method == Entry.Method.JUMP);
            Assert.Contains(ground.adjacent, e => e.platformIdx == up && e.method == Entry.Method.LADDER);
            Assert.Contains(top.adjacent, e => e.platformIdx == down && e.method == Entry.Method.FALL);
            Assert.Contains(top.adjacent, e => e.platformIdx == down && e.method == Entry.Method.LADDER);
        }

        [Fact]
        public void TheLevelReportsTheCastCountsOnCompletionAndAFailOnThePlayersDeath()
        {
            // Special_3 is pressed twice, 60 frames apart, before LevelComplete is called
            // directly, and the completion event must count Throw=2. A second Level gives a fresh
            // player, killed by his own hit. Within 400 frames a level_fail event must be logged.
            Level();
            TestHost.Frames(30);
            string log = TestHost.Logged(() =>
            {
                TestHost.Press("Special_3");
                TestHost.Frames(60);
                TestHost.Press("Special_3");
                TestHost.Frames(60);
                // The level's last wave calls LevelComplete.
                ((ElroMex.PlayerController)m_Player).LevelComplete();
            });
            Assert.Matches("Analytics: level_complete .* Throw=2", log);

            Level();
            TestHost.Frames(30);
            log = TestHost.Logged(() =>
            {
                m_Player.OnHitReceived(m_Player.Health, 0, Vector2.zero, m_Player);
                TestHost.Frames(400);
            });
            Assert.Contains("Analytics: level_fail", log);
        }

        [Fact]
        public void ANetworkedPlayerSpawnsThroughTheTestSpawnerAndItsAttackRpcReachesIt()
        {
            // A player prefab with a network controller is handed to the network manager, and the
            // test spawner creates Player(Clone). The clone must be among the main camera's
            // targets, and RPC 5 sent to all must put its animator in Attack 1 within five frames.
            TestHost.Load(() =>
            {
                GameLevel.Solid("Ground", new Vector2(0, -1), new Vector2(40, 2), ProjectSettings.Default);
                GameObject prefab = Prefabs.Player(Vector3.zero, true);
                prefab.AddComponent<PlayerNetworkController>();
                Object("Network Manager", null, typeof(NetworkManager)).GetComponent<NetworkManager>().PlayerControllerPrefabs = new[] { prefab };
                Object("Main Camera", null, typeof(Camera), typeof(ProCamera2D)).tag = "MainCamera";
                Object("MP Test Spawner", null, typeof(MP_TEST_SPAWNER));
            });
            TestHost.Frames(30);
            Character player = Host.Find("Player(Clone)").GetComponentInChildren<Character>();
            Assert.Contains(Host.Find("Main Camera").GetComponent<ProCamera2D>().CameraTargets, t => t.TargetTransform == player.transform);
            // The RPC may land at once or on the next fixed step.
            player.networkObject.SendRpc(5, Receivers.All);
            TestHost.Frames(5);
            Assert.True(player.CurrentAnimationState().IsName("Attack 1"));
        }

        [Fact]
        public void TheTitlesPreviewerMovesToItsNextPreviewAfterItsPreviewTime()
        {
            // The wait covers the preview time, the fade time of 1 / PreviewFadeSpeed and half a
            // second, at 60 frames a second. For 5 s and speed 2 that is (5 + 0.5 + 0.5) × 60 =
            // 360 frames. Exactly one scene must load, no earlier than the preview time. The
            // handler is removed in finally so it cannot outlive the test.
            TestHost.Title();
            float awake = Time.time;
            TestHost.Frames(2);
            ScenePreviewer previewer = Host.Find("ScenePreviewer").GetComponent<ScenePreviewer>();
            List<float> loads = new List<float>();
            UnityAction<Scene, LoadSceneMode> loaded = (s, m) => loads.Add(Time.time);
            SceneManager.sceneLoaded += loaded;
            try { TestHost.Frames(Mathf.CeilToInt((previewer.PreviewTimeInSeconds + 1 / previewer.PreviewFadeSpeed + 0.5f) * 60)); }
            finally { SceneManager.sceneLoaded -= loaded; }
            Assert.Single(loads);
            Assert.True(loads[0] >= awake + previewer.PreviewTimeInSeconds);
            Assert.NotNull(Host.Find("Menu"));
        }

        [Fact]
        public void ExitSavesTheSettingsReportsGameOverAndEndsTheRun()
        {
            // Clicking Exit must write the settings, including a MasterVolume line, to the
            // redirected file, log a game_over event with the time played, and request a quit. The
            // original path is restored in finally even if the click throws.
            TestHost.Title();
            TestHost.Frames(30);
            // The settings go to a file of the test's own, so the player's saved settings stay as they were.
            string prefs = PlayerPrefs.Path, saved = Path.Combine(Path.GetTempPath(), "exit-test-prefs.txt");
            File.Delete(saved);
            PlayerPrefs.Path = saved;
            string log;
            try { log = TestHost.Logged(() => EventSystem.Click(Host.Find("Exit"))); }
            finally { PlayerPrefs.Path = prefs; }
            Assert.Contains(File.ReadAllLines(saved), l => l.StartsWith("MasterVolume="));
            File.Delete(saved);
            Assert.Contains("Analytics: game_over time_played=", log);
            Assert.True(EngineLoop.QuitRequested);
        }
    }
}
