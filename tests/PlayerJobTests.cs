/*
 * Checks the player's own jobs end to end. Each test builds a level through Scene, drives the game
 * with input axes and buttons or direct calls on the characters, steps frames, and asserts on
 * health, time scale, HUD objects or entity components. The two character fields and the global
 * time scale are shared between tests, so Scene resets them before every load. Tests that need
 * extra objects pass a callback that runs inside the load, after the player exists and before the
 * settling frames. TakeASwing builds on Scene for every test that needs the player struck.
 */
using System.Linq;
using ElroMex;
using Example;
using Unity.Entities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary>The player's own jobs (pause, guard, transform, ladder, death, throw, summon, second pad, disguise, HUD,
    /// shield, cutscene hooks), as the example lays them out.</summary>
    public class PlayerJobTests
    {
        /// <summary>
        /// Set by Scene. m_Footman stays null when no footman x is given.
        /// </summary>
        Character m_Player, m_Footman;

        /// <summary>Ground, the player at the origin and, optionally, a footman (not patrolling) at <paramref name="footmanX"/>.</summary>
        void Scene(float? footmanX = null, float facing = -1, System.Action more = null)
        {
            // Pausing sets the global Time.timeScale to 0, so every scene starts with time running
            // again.
            Time.timeScale = 1;
            // Cleared so that a scene without a footman never keeps the one from an earlier test.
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
                // Runs after the player exists, so a callback may change m_Player before the
                // settling frames.
                more?.Invoke();
            });
            TestHost.Frames(30);
        }

        [Fact]
        public void StartPausesTheGameAndStartOrContinueResumesIt()
        {
            Scene(more: () => Designer.Object("EventSystem", null, typeof(EventSystem)));
            TestHost.Press("Start_1");
            // The menu is taken as the parent of the object found as Continue. This is null when
            // no such object exists, which the next assertion catches.
            GameObject menu = Host.Find("Continue")?.transform.parent.gameObject;
            Assert.True(menu != null && menu.activeInHierarchy);
            Assert.Equal(0, Time.timeScale);
            TestHost.Press("Start_1");
            Assert.False(menu.activeInHierarchy);
            Assert.Equal(1, Time.timeScale);

            TestHost.Press("Start_1");
            Assert.Equal(0, Time.timeScale);
            // Resuming by clicking Continue must have the same effect as a second Start press.
            Assert.True(EventSystem.Click(Host.Find("Continue")));
            Assert.False(menu.activeInHierarchy);
            Assert.Equal(1, Time.timeScale);
        }

        /// <summary>A footman behind the player's left notices him and swings; the player faces him and, if
        /// <paramref name="guard"/>, holds RB as the swing starts. Returns the health the swing took.</summary>
        float TakeASwing(bool guard, float health = 40, System.Action more = null)
        {
            // The footman starts four units to the player's left, facing right. Navigation gives
            // him ground to walk on, and the callback sets the player's health before the settling
            // frames.
            Scene(-4f, 1, () => { m_Player.m_Health = health; GameLevel.Navigation(-10, 1, 10, 12); more?.Invoke(); });
            // Two frames of left stick turn the player toward the footman.
            TestHost.Hold("L_XAxis_1", -1, 2);
            int swing = -1;
            // Runs until the swing is seen, up to 400 frames, then 60 more so the swing can
            // finish. While swing stays -1, only the 400 limit ends the loop.
            for (int i = 0; i < 400 && (swing < 0 || i < swing + 60); i++)
            {
                TestHost.Frames(1);
                AnimatorStateInfo s = m_Footman.CurrentAnimationState();
                if (swing < 0 && (s.IsName("Attack 1") || s.IsName("Heavy Attack")))
                {
                    swing = i;
                    // RB goes down on the first frame in which either attack state shows, or stays
                    // up when guard is false.
                    Input.SetButton("RB_1", guard);
                }
            }
            // Released so the held button does not carry into the next call.
            Input.SetButton("RB_1", false);
            Assert.True(swing >= 0);
            // The health lost from the starting value. With the default 40 and the player left at
            // 33, this returns 7.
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
            // Starting at 2 health, one unguarded swing is expected to bring the player to zero or
            // below.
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
            // The footman stands within reach, facing the player.
            Scene(1.2f, -1);
            // A first morph with no experience must leave the loadout at 0.
            TestHost.Press("Morph");
            TestHost.Frames(100);
            Assert.Equal(0, m_Player.CurrentLoadout);
            // At 1 health one basic attack kills the footman, and that kill must give exactly 1
            // experience.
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
            // 65 frames of stick held up must lift the player's parent more than two units.
            TestHost.Hold("L_YAxis_1", 1, 65);
            Assert.True(player.position.y > y + 2);
        }

        [Fact]
        public void ThrowingARockHurtsTheCharacterItHits()
        {
            // The footman is four units to the right, so only the thrown rock is counted on to
            // reach him.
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
            // Assert.Single fails unless exactly one projectile exists, and it returns that rock.
            Projectile rock = Assert.Single(Object.FindObjectsOfType<Projectile>());
            TestHost.Frames(600);
            // A destroyed Unity object compares equal to null, so this checks that the rock was
            // destroyed.
            Assert.True(rock == null);
        }

        [Fact]
        public void GuardingWithRBBreaksARockThrownAtTheFront()
        {
            Scene(8f, 1);
            // Held for ten frames first so the guard is up before the rock is made.
            Input.SetButton("RB_1", true);
            TestHost.Frames(10);
            // The rock starts four units right of the player and flies left at his front, owned by
            // the footman and set to the Hunter layer.
            Object.Instantiate(Prefabs.Rock, new Vector3(4, 1), Quaternion.identity).GetComponent<Projectile>().Fire(m_Footman, Vector2.left, ProjectSettings.Hunter);
            TestHost.Frames(30);
            Input.SetButton("RB_1", false);
            // After the block exactly two Projectile objects are expected, and the player must be
            // unhurt.
            Assert.Equal(2, Object.FindObjectsOfType<Projectile>().Length);
            Assert.Equal(m_Player.MaxHealth, m_Player.Health);
        }

        [Fact]
        public void TheMonstersSummonGivesMinionsOfThePlayerThatWalkBackWithinRange()
        {
            // With zero experience needed, the morph goes through at once.
            Scene(more: () => ((ElroMex.PlayerController)m_Player).m_XpToTransform = 0);
            TestHost.Press("Morph");
            TestHost.Frames(100);
            TestHost.Press("Special_2");
            GameObjectEntity player = m_Player.GetComponent<GameObjectEntity>();
            Assert.NotEmpty(m_Player.Minions);
            foreach (Character minion in m_Player.Minions)
                Assert.Equal(player.Entity, player.EntityManager.GetComponentData<MinionData>(minion.GetComponent<GameObjectEntity>().Entity).Master);
            Transform carried = m_Player.Minions[0].transform.parent;
            // The first minion is moved to x 14. After 200 frames it must be back within 8 units
            // of the player.
            carried.position = new Vector3(14, carried.position.y);
            TestHost.Frames(200);
            Assert.True(Mathf.Abs(carried.position.x - m_Player.transform.position.x) < 8);
        }

        [Fact]
        public void ATriggerProjectileWithNoOwnerHitsAndIsGone()
        {
            Scene(4f, 1);
            // Builds a bare dart with a trigger collider and a ProjectileTrigger whose body, speed
            // and damage are wired by hand.
            GameObject dart = Designer.Node("Dart", null, true, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(ProjectileTrigger));
            dart.GetComponent<BoxCollider2D>().isTrigger = true;
            ProjectileTrigger trigger = dart.GetComponent<ProjectileTrigger>();
            trigger.m_RigidBody = dart.GetComponent<Rigidbody2D>();
            trigger.m_Speed = 900;
            trigger.m_Damage = 3;
            float health = m_Footman.Health;
            // Fired with no owner, from two units left of the footman and moving right.
            Object.Instantiate(dart, new Vector3(2, 1), Quaternion.identity).GetComponent<Projectile>().Fire(null, Vector2.right, ProjectSettings.Monster);
            TestHost.Frames(30);
            Assert.True(m_Footman.Health < health);
            Assert.Empty(Object.FindObjectsOfType<ProjectileTrigger>());
        }

        [Fact]
        public void AKnockedDownGuardTakesNoCriticalFromBehindOnEitherSide()
        {
            // Runs once with the guard on the left and once on the right, and each Scene call
            // reloads the level.
            foreach (float side in new[] { -1.2f, 1.2f })
            {
                // The guard faces away from the player, who turns to him and swings a heavy (a critical from behind).
                Scene(side);
                // FlipX is set for the left side only, which turns the guard away from the player
                // on both sides.
                m_Footman.FlipX = side < 0;
                m_Footman.EVENT_KNOCKDOWN();
                TestHost.Hold("L_XAxis_1", side, 2);
                TestHost.Press("Y_1");
                TestHost.Frames(60);
                // The heavy must hurt the guard without killing him, so his health must stay
                // between 1 and one below the maximum.
                Assert.InRange(m_Footman.Health, 1, m_Footman.MaxHealth - 1);
            }
        }

        /// <summary>
        /// Single throws unless exactly one Lifebar has the given character as its controller.
        /// </summary>
        static Lifebar Hud(Character player) { return Object.FindObjectsOfType<Lifebar>().Single(h => h.controller == player); }

        [Fact]
        public void ASecondPlayersPadMovesOnlyHimAndHisHudSitsLower()
        {
            Character second = null;
            Scene(more: () => second = Prefabs.Player(new Vector3(6, 0)).GetComponentInChildren<Character>());
            Transform one = m_Player.transform.parent, two = second.transform.parent;
            float x1 = one.position.x, x2 = two.position.x;
            TestHost.Hold("L_XAxis_2", 1, 60);
            Assert.True(two.position.x > x2 + 1);
            Assert.Equal(x1, one.position.x, 2);
            // The second player's life meter must sit 8 units below the first one's, to three
            // decimals.
            Assert.Equal(Hud(m_Player).LifeMeter.transform.localPosition.y - 8, Hud(second).LifeMeter.transform.localPosition.y, 3);
        }

        [Fact]
        public void AFirstPlayerEnabledAgainTakesBackHisOwnPad()
        {
            Character second = null;
            Scene(more: () => second = Prefabs.Player(new Vector3(6, 0)).GetComponentInChildren<Character>());
            float hud = Hud(m_Player).LifeMeter.transform.localPosition.y;
            // Disabling and then enabling the first player while a second one exists must leave
            // him with his own pad and HUD slot.
            m_Player.enabled = false;
            TestHost.Frames(2);
            m_Player.enabled = true;
            Transform one = m_Player.transform.parent, two = second.transform.parent;
            float x1 = one.position.x, x2 = two.position.x;
            TestHost.Hold("L_XAxis_1", 1, 60);
            Assert.True(one.position.x > x1 + 1);
            Assert.Equal(x2, two.position.x, 2);
            Assert.Equal(hud, Hud(m_Player).LifeMeter.transform.localPosition.y, 3);
        }

        [Fact]
        public void ShoulderPagedAbilityLabelsFollowAMorphUnderThem()
        {
            Scene(more: () => ((ElroMex.PlayerController)m_Player).m_XpToTransform = 0);
            // Reads the petal's m_Labels array once, and the same Text objects are checked after
            // the morph.
            UnityEngine.UI.Text[] labels = (UnityEngine.UI.Text[])Designer.Get(Hud(m_Player).GetComponentInChildren<AbilityPetal>(), "m_Labels");
            Input.SetAxis("TriggersL_1", 1);
            TestHost.Frames(5);
            Assert.Equal("Absorb", labels[0].text);
            TestHost.Press("Morph");
            TestHost.Frames(100);
            Assert.Equal(1, m_Player.CurrentLoadout);
            // After the morph the page lists only the monster's two abilities, with the last two
            // labels blank.
            Assert.Equal(new[] { "Howl", "Summon", "", "" }, labels.Select(l => l.text));
            Input.SetAxis("TriggersL_1", 0);
            TestHost.Frames(5);
            // Releasing the trigger returns the first label to the basic attack.
            Assert.Equal("Basic Attack", labels[0].text);
        }

        [Fact]
        public void AnAbsorbedBodysDisguiseTakesItsPaletteAndPortraitUntilWatchingGuardsExposeIt()
        {
            // The victim faces away from the player; two guards watch from beyond any sight range (12 * 1.5 at FAR).
            Scene(1.2f, 1, () =>
            {
                GameLevel.Navigation(-24, 1, 10, 12);
                foreach (float x in new[] { -18.5f, -19f })
                    Prefabs.FootmanAt("Watcher", new Vector3(x, 0), 0.1f, 1, false).GetComponentInChildren<PatrolComponent>().enabled = false;
            });
            // Kept to check that absorbing hands the player this exact object.
            DisguiseConfigData identity = m_Footman.m_Identity;
            // A hit equal to the footman's whole health, dealt by the player, leaves a body to
            // absorb.
            m_Footman.OnHitReceived(m_Footman.Health, 0, Vector2.zero, m_Player);
            TestHost.Frames(30);
            TestHost.Press("Special_1"); // absorb
            TestHost.Frames(90);
            Assert.Same(identity, m_Player.m_Identity);

            TestHost.Press("Special_2"); // disguise
            TestHost.Frames(60);
            GameObjectEntity e = m_Player.GetComponent<GameObjectEntity>();
            Assert.True(e.EntityManager.HasComponent<DisguiseData>(e.Entity));
            // While disguised the player is on the Hunter layer, wears the footman palette and
            // shows a footman portrait in the HUD.
            Assert.Equal(ProjectSettings.Hunter, m_Player.gameObject.layer);
            Assert.Same(Assets.FootmanPalette.Texture, TestHost.SwapTexture(m_Player.GetComponent<SpriteRenderer>()));
            Assert.StartsWith("Footman Portrait", Hud(m_Player).Portrait.sprite.name);

            Input.SetAxis("L_XAxis_1", -1);
            // Walks left until x -13 or 600 frames, which puts the watchers about 5.5 to 6 units
            // away.
            for (int i = 0; i < 600 && m_Player.transform.position.x > -13; i++) TestHost.Frames(1);
            Input.SetAxis("L_XAxis_1", 0);
            // Then waits up to 600 frames for the DisguiseData component to be removed.
            for (int i = 0; i < 600 && e.EntityManager.HasComponent<DisguiseData>(e.Entity); i++) TestHost.Frames(1);
            Assert.False(e.EntityManager.HasComponent<DisguiseData>(e.Entity));
            // After exposure the test expects IsDisguised to stay true while the player is back on
            // the Monster layer.
            Assert.True(m_Player.IsDisguised);
            Assert.Equal(ProjectSettings.Monster, m_Player.gameObject.layer);
        }

        [Fact]
        public void TheHudShowsTheKeysTheNearestPromptAndAHit()
        {
            Scene(-3f, -1, () =>
            {
                // The key sits half a unit from the player and the door two and a half, so the key
                // is the nearer prompt at first.
                Designer.Object("Key", null, typeof(GameObjectEntity), typeof(SpriteRenderer), typeof(Pickup)).transform.position = new Vector3(0.5f, 0.5f);
                GameObject door = Designer.Object("Door", null, typeof(GameObjectEntity), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Door));
                door.transform.position = new Vector3(2.5f, 0);
                Designer.Set(door.GetComponent<Door>(), "m_RequiredKeys", 1);
            });
            Lifebar hud = Hud(m_Player);
            Assert.True(hud.InteractablePrompt.activeSelf);
            Assert.Equal("Pickup Key", hud.InteractableLabel.text);

            // Picking up the key advances the key sprite and moves the prompt on to the door,
            // which asks for one key.
            TestHost.Interact();
            Assert.Equal("Keys 1", hud.KeyProgress.sprite.name);
            Assert.Equal("Unlock Door", hud.InteractableLabel.text);

            m_Player.OnHitReceived(4, 0, Vector2.zero, m_Footman);
            TestHost.Frames(5);
            // A 4-point hit leaving 0.9 of the bar fits a 40-point maximum, since (40 − 4) / 40 =
            // 0.9.
            Assert.Equal(0.9f, hud.LifeMeter.Value, 3);
        }

        [Fact]
        public void AShieldAbsorbsAGuardedBlowBreaksAndLetsTheRestThrough()
        {
            EquipShield shield = null;
            // Template for the shield's shards. Its clone is looked up by name at the end.
            GameObject shard = Designer.Node("Shield Shard", null, true, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D));
            // The shield is made during the load as a child of the player, with 1 health, and the
            // player guards the swing.
            float lost = TakeASwing(true, 40, () =>
            {
                shield = Designer.Object("Shield", m_Player.transform, typeof(EquipShield)).GetComponent<EquipShield>();
                shield.m_Health = 1;
                shield.m_Shards = new[] { shard };
            });
            Assert.True(shield.m_Health < 0);
            // Damage beyond the shield's health passes through: a swing of 5 leaves the shield at
            // -4 and the player down 4.
            Assert.Equal(-shield.m_Health, lost);
            Assert.False(shield.gameObject.activeSelf);
            Assert.NotNull(Host.Find("Shield Shard(Clone)"));
        }

        [Fact]
        public void CutsceneHooksFireOnEnableOnSightAndOnAHit()
        {
            int enabled = 0, seen = 0, left = 0, hits = 0;
            GameObject cam = null;
            Scene(1.2f, -1, () =>
            {
                // An orthographic size of 6 spans y from -4 to 8 around the camera's height of 2,
                // so the player at the origin is in view.
                cam = Designer.Object("Main Camera", null, typeof(Camera), typeof(CameraBounds));
                cam.transform.position = new Vector3(0, 2, -10);
                cam.GetComponent<Camera>().orthographic = true;
                cam.GetComponent<Camera>().orthographicSize = 6;
                // Added during the load, so the enable hook has fired once by the time the test
                // resumes.
                CutsceneTriggers hooks = m_Player.gameObject.AddComponent<CutsceneTriggers>();
                ((UnityEvent)Designer.Get(hooks, "m_OnEnable")).AddListener(() => enabled++);
                ((UnityEvent)Designer.Get(hooks, "m_OnSight")).AddListener(() => seen++);
                ((UnityEvent)Designer.Get(hooks, "m_OnLeaveSight")).AddListener(() => left++);
                hooks.OnHit.AddListener(() => hits++);
            });
            Assert.Equal(1, enabled);
            Assert.Equal(1, seen);
            Assert.Equal(0, hits);
            TestHost.Press("X_1");
            TestHost.Frames(40);
            // After a swing at the footman within reach, the hit hook must have fired at least
            // once.
            Assert.True(hits > 0);
            // Moving the camera 60 units away takes the player out of view, which must fire the
            // leave hook exactly once.
            cam.transform.position = new Vector3(60, 2, -10);
            TestHost.Frames(2);
            Assert.Equal(1, left);
        }
    }
}
