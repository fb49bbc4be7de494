// The project's prefabs: the ones the code loads from Resources (UI/PauseMenu, UI/Lifebar, BlobShadow,
// Audio_Manager), the effects, projectiles and the two characters (player and footman) as a designer
// lays them out: root with body and physics, "<name> Sprite" child with the Character, its animator, hitboxes
// and entity wrappers. Prefab assets are never awoken; the same builders lay out live scene objects.
using System;
using ElroMex;
using PlayfulSystems.ProgressBar;
using Unity.Entities;
using UnityEngine;
using UnityEngine.UI;
using static Example.Designer;

namespace Example
{
    /// <summary>
    /// Builds the project's prefab GameObjects and Resources entries from the assets in Assets.
    /// Register must run once before Player or FootmanAt. It builds the assets, then effects and
    /// projectiles (the Prisoner loadout carries Rock and AbsorbBody), then the loadouts that Body
    /// and Stats read, then the footman and minion prefabs, and finally links the minion to the
    /// Summon ability. Body lays out the root and sprite child shared by every character, and
    /// Soldier adds the enemy components on top. Player and FootmanAt return the root object, while
    /// Body and Soldier return the sprite child.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>
        /// Holds one entry per effect uid, at position uid - 1.
        /// </summary>
        public static AttackFX[] Effects;
        public static GameObject Footman, Rock, AbsorbBody, DisguiseBreak;
        public static GameObject Minion;
        public static LoadoutData Prisoner, Monster, FootmanIdle, FootmanCombat;

        /// <summary>Builds the assets and fills the Resources folder.</summary>
        public static void Register()
        {
            // Every later step reads fields that Assets.Build fills, so it must run first.
            Assets.Build();
            BuildEffects();
            BuildProjectiles();
            // Rock and AbsorbBody exist only after BuildProjectiles, so the loadouts are built
            // after it.
            Prisoner = Assets.Loadout("Prisoner", Assets.PrisonerOverride, Assets.PrisonerStalk, new Vector2(0, 1), 3, 0.5f, true, true, Rock.GetComponent<Projectile>(), AbsorbBody.GetComponent<Projectile>());
            Monster = Assets.Loadout("Monster", Assets.MonsterOverride, Assets.MonsterStalk, new Vector2(0, 1), 2, 0.75f, false, true);
            FootmanIdle = Assets.Loadout("Footman Idle", Assets.FootmanIdleOverride, null, new Vector2(0, 0.5f), 2, 0.5f, false, false);
            FootmanCombat = Assets.Loadout("Footman Combat", Assets.FootmanCombatOverride, null, new Vector2(0, 0.5f), 2, 0.5f, true, false);
            // The footman prefab: a patrol range of 6, facing direction 1, no vision cone, built
            // as an asset.
            Footman = FootmanAt("Footman", Vector3.zero, 6, 1, false, true);
            Minion = MinionPrefab();
            // Assigned only after the minion prefab exists, since Summon was created without a
            // spawn object.
            Assets.Summon.SpawnObject = Minion;

            Resources.Register("UI/Lifebar", BuildLifebar());
            Resources.Register("UI/PauseMenu", BuildPauseMenu());
            GameObject shadow = Node("BlobShadow", null, true, typeof(SpriteRenderer), typeof(BlobShadow));
            shadow.GetComponent<SpriteRenderer>().sprite = Assets.Sprite("Blob Shadow");
            Resources.Register("BlobShadow", shadow);
            AudioManager audio = Node("Audio_Manager", null, true).AddComponent<AudioManager>();
            // Each clip is 4410 single-channel samples at 44100 Hz, which is 0.1 s.
            audio.m_SFX_Footsteps = new[] { AudioClip.Create("Footstep_1", 4410, 1, 44100, false), AudioClip.Create("Footstep_2", 4410, 1, 44100, false) };
            Resources.Register("Audio_Manager", audio.gameObject);
        }

        static GameObject Ui(string name, Transform parent, params Type[] components)
        {
            // The RectTransform is given at creation so the node is laid out as UI.
            GameObject go = Node(name, parent, true, typeof(RectTransform));
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>A sprite effect that plays once and destroys itself (the blood pool stays).</summary>
        static GameObject Effect(string name, bool stays = false)
        {
            GameObject fx = Node(name, null, true, typeof(SpriteRenderer));
            fx.GetComponent<SpriteRenderer>().sprite = Assets.Sprite(name);
            // A staying effect returns before the animator and self-destroy are added, so it plays
            // no clip and remains.
            if (stays) return fx;
            fx.AddComponent<Animator>().runtimeAnimatorController = Assets.EffectController;
            fx.AddComponent<DestroyOnAnimEnd>();
            return fx;
        }

        static void BuildEffects()
        {
            // Index 0 is null so that uids start at 1. Effects has 15 entries, and uid 7, "Blood
            // Pool", is the one that stays. Hit fx 3 is "Slash" and fx 4 is "Footman Slash".
            string[] names = { null, "Armor Spark", "Rock Hit", "Slash", "Footman Slash", "Guard Spark", "Death Blow", "Blood Pool", "Notice", "Run To Alarm",
                "Investigate", "Lost Target", "Alert", "Flee", "Terrified", "Avoid" };
            Effects = new AttackFX[names.Length - 1];
            for (int uid = 1; uid < names.Length; uid++)
            {
                AttackFX fx = ScriptableObject.CreateInstance<AttackFX>();
                fx.name = names[uid];
                fx.uniqueID = uid;
                fx.Effects = new[] { Effect(names[uid], uid == 7) };
                Effects[uid - 1] = fx;
            }
            // DisguiseBreak is built apart from the uid table, with a palette assigner added.
            DisguiseBreak = Effect("Disguise Break");
            DisguiseBreak.AddComponent<AssignPalette>();
        }

        static void BuildProjectiles()
        {
            // The rock's collider is a 0.3 x 0.3 trigger, so it overlaps things instead of being
            // stopped by them.
            Rock = Node("Rock", null, true, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Projectile));
            Rock.GetComponent<SpriteRenderer>().sprite = Assets.Sprite("Rock");
            BoxCollider2D box = Rock.GetComponent<BoxCollider2D>();
            box.size = new Vector2(0.3f, 0.3f);
            box.isTrigger = true;
            Projectile rock = Rock.GetComponent<Projectile>();
            rock.m_RigidBody = Rock.GetComponent<Rigidbody2D>();
            rock.m_Speed = 900;
            rock.m_Damage = 3;
            rock.m_BrokenPieceA = Assets.Sprite("Rock Piece A");
            rock.m_BrokenPieceB = Assets.Sprite("Rock Piece B");

            // Spawned on a body the player absorbs; the clip's InvokeAction takes the victim's identity.
            AbsorbBody = Node("Absorb Body", null, true, typeof(SpriteRenderer), typeof(Animator), typeof(ScriptableAnimationAction), typeof(DestroyOnAnimEnd), typeof(Projectile));
            AbsorbBody.GetComponent<Animator>().runtimeAnimatorController = Assets.AbsorbController;
            // The chained assignment sets both damage and strength to 0.
            AbsorbBody.GetComponent<Projectile>().m_Damage = AbsorbBody.GetComponent<Projectile>().m_Strength = 0;
        }

        /// <summary>Root (rigid body, capsule body) and its "Sprite" child with the parts every character has.</summary>
        static GameObject Body(string name, Vector3 position, bool asset, int layer, float bodyY, TEAM team, LoadoutData first, ScriptableObject hits, bool warn)
        {
            // The root has the physics: a 1.75 x 2 capsule raised by bodyY. Layer is set on both
            // root and child. The child is returned, and callers reach the root through
            // transform.parent.
            GameObject root = Node(name, null, asset, typeof(Rigidbody2D), typeof(CapsuleCollider2D));
            root.transform.position = position;
            root.layer = layer;
            CapsuleCollider2D capsule = root.GetComponent<CapsuleCollider2D>();
            capsule.size = new Vector2(1.75f, 2f);
            capsule.offset = new Vector2(0, bodyY);
            GameObject sprite = Node(name + " Sprite", root.transform, asset, typeof(GameObjectEntity), typeof(SpriteRenderer), typeof(Animator), typeof(HitboxManager), typeof(CircleCollider2D));
            sprite.layer = layer;
            sprite.GetComponent<SpriteRenderer>().sprite = Assets.Sprite(name);
            // The animator starts with the first loadout's override controller.
            sprite.GetComponent<Animator>().runtimeAnimatorController = first.AnimatorOverride;
            // A trigger circle at body height; its radius is left at the default.
            CircleCollider2D snare = sprite.GetComponent<CircleCollider2D>();
            snare.isTrigger = true;
            snare.offset = new Vector2(0, bodyY);
            // The body box reaches a little past the capsule, so thrown things meet it before the solid body.
            HitboxManager hitboxes = sprite.GetComponent<HitboxManager>();
            Set(hitboxes, "m_BodySize", new Vector2(2.4f, 2.2f));
            Set(hitboxes, "m_BodyOffset", new Vector2(0, bodyY));
            // The frame boxes use the same bodyY as the capsule and body box.
            Set(hitboxes, "m_Frames", Assets.CharacterFrames(hits, bodyY, warn));
            sprite.AddComponent<TeamComponent>().Value = new TeamData(team);
            sprite.AddComponent<CharacterInfoComponent>();
            return sprite;
        }

        /// <summary>Values every character sets; the per-loadout ones follow its loadouts.</summary>
        static void Stats(Character c, float health, int speed, LoadoutData[] loadouts, SpritePalette palette)
        {
            // The per-loadout arrays follow the order of loadouts, so the player's combo lengths
            // are [3, 2] and its combat sizes [0.5, 0.75]. Blocking and dodging come from
            // loadouts[0] only, so an empty array would throw there.
            c.m_Health = health;
            c.m_MaxStamina = 3;
            c.m_FallingGravity = 3;
            c.m_GroundSpeed = speed;
            c.m_JumpForce = 1000;
            c.m_CombatDistance = 1.5f;
            c.m_GroundLayer = ProjectSettings.GroundMask;
            c.m_Loadouts = loadouts;
            c.m_BasicComboLength = Array.ConvertAll(loadouts, l => l.BasicComboLength);
            c.m_CanBlock = loadouts[0].CanBlock;
            c.m_CanDodge = loadouts[0].CanDodge;
            c.m_ActivePalette = palette;
            c.m_LifebarSprite = Assets.Sprite("Portrait");
            Set(c, "m_CombatSize", Array.ConvertAll(loadouts, l => l.CombatSize));
        }

        /// <summary>The player: a prisoner (team Monster) who can transform into the monster, absorb bodies and wear their disguise.</summary>
        public static GameObject Player(Vector3 position, bool asset = false)
        {
            // The player is on the Monster layer with a body height of 1, and warn true adds the
            // DANGER box to its heavy attack.
            GameObject sprite = Body("Player", position, asset, ProjectSettings.Monster, 1f, TEAM.MONSTER, Prisoner, Assets.PlayerHits, true);
            // InputHistory goes on the root, not on the sprite that holds the controller.
            sprite.transform.parent.gameObject.AddComponent<InputHistory>();
            ElroMex.PlayerController p = sprite.AddComponent<ElroMex.PlayerController>();
            Stats(p, 40, 100, new[] { Prisoner, Monster }, Assets.PlayerPalette);
            // Stalk clips follow the loadout order: Prisoner first, Monster second.
            Set(p, "m_StalkAnimation", new[] { Assets.PrisonerStalk, Assets.MonsterStalk });
            p.m_BaseXP = 0;
            p.m_XpToTransform = 1;
            p.m_HealOnTransform = 0.25f;
            p.m_DisguiseBreak = DisguiseBreak;
            Set(p, "m_PrisonerAbilities", new[] { Assets.Absorb, Assets.Disguise, Assets.Throw });
            Set(p, "m_MonsterAbilities", new[] { Assets.Howl, Assets.Summon });
            return sprite.transform.parent.gameObject;
        }

        /// <summary>A footman guard (team Hunter): patrols, notices foes, fights from its movelist, switches stance loadouts.</summary>
        public static GameObject FootmanAt(string name, Vector3 position, float patrolRange, float direction, bool visionCone, bool asset = false)
        {
            // The footman is on the Hunter layer with 16 health. Each footman gets its own
            // identity, because FootmanIdentity creates a new one per call.
            GameObject sprite = Soldier(name, position, asset, ProjectSettings.Hunter, TEAM.HUNTER, 16, patrolRange, direction, visionCone);
            sprite.GetComponent<Enemy>().m_Identity = Assets.FootmanIdentity();
            return sprite.transform.parent.gameObject;
        }

        /// <summary>The monster's minion (team Monster, as its master): a footman's body and moves, patrolling around
        /// the player and leashed to him within MaxRange.</summary>
        static GameObject MinionPrefab()
        {
            // The minion is always built as an asset: 10 health, patrol range 4, on the Monster
            // team and layer, with no disguise identity.
            GameObject sprite = Soldier("Minion", Vector3.zero, true, ProjectSettings.Monster, TEAM.MONSTER, 10, 4, 1, false);
            sprite.AddComponent<MinionComponent>().Value = new MinionData { MaxRange = 8 };
            return sprite.transform.parent.gameObject;
        }

        /// <summary>A footman's body on <paramref name="team"/>, with the components an enemy needs to move, see and fight; returns its sprite.</summary>
        static GameObject Soldier(string name, Vector3 position, bool asset, int layer, TEAM team, float health, float patrolRange, float direction, bool visionCone)
        {
            // Body height is 0.5, the animator starts on the idle stance override, and no warning
            // box is added.
            GameObject sprite = Body(name, position, asset, layer, 0.5f, team, FootmanIdle, Assets.FootmanHits, false);
            sprite.AddComponent<JoystickComponent>();
            sprite.AddComponent<InputComponent>();
            sprite.AddComponent<PatrolComponent>().Value = new PatrolData(patrolRange, direction);
            // Every soldier sees 12 units in a line; only with visionCone does it also get a
            // 60-degree, 5-unit cone drawn on a child mesh.
            sprite.AddComponent<SimpleLineOfSightComponent>().Value = new SimpleLineOfSightData { distance = 12 };
            sprite.AddComponent<FireGroupComponent>().Value = new FireGroup(FireGroupType.BATTLE, 0, 0);
            sprite.AddComponent<MovelistComponent>().Value = Assets.FootmanMoves;
            if (visionCone)
            {
                GameObject cone = Node("Vision Cone", sprite.transform, asset, typeof(MeshFilter), typeof(MeshRenderer));
                sprite.AddComponent<LineOfSightComponent>().Value = new LineOfSightData { angle = 60, distance = 5 };
                sprite.AddComponent<LoSTargetMeshComponent>().Value = new LoSRenderData { filter = cone.GetComponent<MeshFilter>(), renderer = cone.GetComponent<MeshRenderer>() };
            }
            Enemy e = sprite.AddComponent<Enemy>();
            // Loadouts are Idle then Combat, so CanBlock is taken from Idle and is false.
            Stats(e, health, 70, new[] { FootmanIdle, FootmanCombat }, Assets.FootmanPalette);
            e.m_ShuffleDistance = 2;
            e.m_AirSpeed = 60;
            return sprite;
        }

        /// <summary>The player's HUD (Lifebar): meters, XP, keys, portrait, visibility, suspicion, timer, prompt, ability petal.</summary>
        static GameObject BuildLifebar()
        {
            GameObject root = Ui("Lifebar", null, typeof(Canvas), typeof(CanvasGroup), typeof(Animator));
            root.GetComponent<Animator>().runtimeAnimatorController = Assets.HudController;
            Lifebar bar = root.AddComponent<Lifebar>();
            Transform t = root.transform;
            // These helpers add children under the lifebar root. Sprites("Keys", 4) makes "Keys 0"
            // to "Keys 3".
            Image Img(string name) { return Ui(name, t, typeof(Image)).GetComponent<Image>(); }
            Sprite[] Sprites(string name, int n) { Sprite[] s = new Sprite[n]; for (int i = 0; i < n; i++) s[i] = Assets.Sprite(name + " " + i); return s; }
            Img("red_splash");
            bar.HUD = Img("HUD");
            bar.LifeMeter = Ui("Life Meter", t, typeof(ProgressBarPro)).GetComponent<ProgressBarPro>();
            bar.StaminaMeter = Ui("Stamina Meter", t, typeof(ProgressBarPro)).GetComponent<ProgressBarPro>();
            GameObject guard = Ui("Guard Meter", t, typeof(ProgressBarPro), typeof(ViewColor));
            bar.GuardMeter = guard.GetComponent<ProgressBarPro>();
            bar.GuardColor = guard.GetComponent<ViewColor>();
            bar.m_GuardFadedColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            bar.XpBar = Img("XP Bar");
            bar.XpBar.fillAmount = 0;
            bar.XpBar_Pulse = Img("XP Pulse");
            bar.Prisoner = Img("Prisoner");
            bar.Prisoner_Progress = Img("Prisoner Progress");
            bar.Monster_Pulse = Img("Monster Pulse");
            bar.KeyProgress = Img("Keys");
            bar.KeyCountSprites = Sprites("Keys", 4);
            bar.Portrait = Img("Portrait");
            bar.Portraits = new[]
            {
                new Lifebar.PortraitData { Name = "Prisoner", Visibility = Sprites("Prisoner Portrait", 4) },
                new Lifebar.PortraitData { Name = "Monster", Visibility = Sprites("Monster Portrait", 4) },
                new Lifebar.PortraitData { Name = "Footman", Visibility = Sprites("Footman Portrait", 4) }
            };
            bar.SuspicionProgress = Img("Suspicion");
            bar.LOS_Indicator = Img("Line Of Sight");
            bar.LOS_SpriteStates = Sprites("Line Of Sight", 2);
            bar.TimeLabel = Ui("Time", t, typeof(Text)).GetComponent<Text>();
            // The prompt starts hidden, and its label is its child, so it is hidden with it.
            bar.InteractablePrompt = Ui("Prompt", t, typeof(Image));
            bar.InteractableLabel = Ui("Prompt Label", bar.InteractablePrompt.transform, typeof(Text)).GetComponent<Text>();
            bar.InteractablePrompt.SetActive(false);
            bar.Death = Img("Death");
            bar.Death.gameObject.SetActive(false);
            bar.BlackFade = Img("Black Fade");
            // The black fade starts fully transparent and inactive.
            bar.BlackFade.color = new Color(0, 0, 0, 0);
            bar.BlackFade.gameObject.SetActive(false);
            GameObject petal = Ui("Abilities", t, typeof(AbilityPetal));
            Text[] labels = new Text[4];
            // "XYAB"[i] names the four labels Ability X, Ability Y, Ability A and Ability B, in
            // that order.
            for (int i = 0; i < 4; i++) labels[i] = Ui("Ability " + "XYAB"[i], petal.transform, typeof(Text)).GetComponent<Text>();
            Set(petal.GetComponent<AbilityPetal>(), "m_Labels", labels);
            return root;
        }

        /// <summary>The pause menu, saved inactive: continue, back to the title, quit.</summary>
        static GameObject BuildPauseMenu()
        {
            // Each button is bound to the menu method whose name is passed. Continue is also
            // stored as the default option, and the whole root is saved inactive.
            GameObject root = Ui("PauseMenu", null, typeof(Canvas));
            PauseMenu menu = root.AddComponent<PauseMenu>();
            Set(menu, "m_Canvas", root.GetComponent<Canvas>());
            Set(menu, "m_DefaultOption", Button<Button>("Continue", root.transform, menu, "Continue", asset: true));
            Button<Button>("Return To Title", root.transform, menu, "ReturnToTitle", asset: true);
            Button<Button>("Quit", root.transform, menu, "Exit", asset: true);
            root.SetActive(false);
            return root;
        }
    }
}
