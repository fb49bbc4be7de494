// Scene 1: the game level, laid out as a designer would (camera rig, navigation, ground, player,
// enemies, door, pickup, ladder, torch, alarm bell, wave and spawn managers); scene 2, the title's preview of it.
using Com.LuisPedroFonseca.ProCamera2D;
using ElroMex;
using FMODUnity;
using Unity.Entities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using static Example.Designer;

namespace Example
{
    public static class GameLevel
    {
        /// <summary>The level; a <paramref name="preview"/> leaves out the player's side (player, HUD, pause, level
        /// music and the enemies sent at him).</summary>
        public static void Build(bool preview)
        {
            // Ground: the floor, a wall over the door, and a passable platform reached by the ladder.
            Solid("Ground", new Vector2(10, -1), new Vector2(76, 2), ProjectSettings.Default);
            Solid("Wall", new Vector2(20, 6.5f), new Vector2(0.5f, 7), ProjectSettings.Foreground);
            Solid("Platform", new Vector2(15.25f, 4.75f), new Vector2(3.5f, 0.5f), ProjectSettings.PassableTerrain);
            Ladder(13);
            Torch(18, 5.5f);

            GameObject player = preview ? null : Prefabs.Player(new Vector3(0, 0));
            ElroMex.PlayerController hero = player?.GetComponentInChildren<ElroMex.PlayerController>();

            GameObject cam = Object("Main Camera", null, typeof(Camera), typeof(ProCamera2D), typeof(ProCamera2DPixelPerfect), typeof(ProCamera2DShake),
                typeof(CameraBounds), typeof(CameraQualitySettings));
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 2, -10);
            cam.GetComponent<Camera>().orthographic = true;
            cam.GetComponent<Camera>().orthographicSize = 6;
            if (!preview) cam.GetComponent<ProCamera2D>().CameraTargets.Add(new CameraTarget { TargetTransform = player.transform, TargetOffset = new Vector2(0, 2) });
            CameraQualitySettings quality = cam.GetComponent<CameraQualitySettings>();
            // Advanced lighting leaves the foreground to the blur camera; without it the main camera draws everything.
            quality.HighQualityLayers = ~(1 << ProjectSettings.Foreground);
            quality.LowQualityLayers = ~0;
            quality.ChildCameras = new[] { Object("Blur Camera", cam.transform, typeof(Camera), typeof(ChildCamera)) };
            quality.ChildCameras[0].GetComponent<Camera>().cullingMask = 1 << ProjectSettings.Foreground;
            Object("EventSystem", null, typeof(EventSystem));
            Set(Object("Effects", null, typeof(EffectSpawner)).GetComponent<EffectSpawner>(), "m_Effects", Prefabs.Effects);

            // Guards: one patrolling the yard, one with a vision cone near the bell.
            Prefabs.FootmanAt("Footman A", new Vector3(8, 0.5f), 6, 1, false);
            Prefabs.FootmanAt("Footman B", new Vector3(27, 0.5f), 6, 1, true);

            // The alarm bell in the guards' yard; the reinforcements answer it.
            AlarmBell bell = Bell(34);

            // A locked door (one key) that guards open and shut as they pass; unlocking opens it and rings the bell.
            GameObject door = Object("Door", null, typeof(GameObjectEntity), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Door));
            door.transform.position = new Vector3(20, 0);
            door.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 3);
            door.GetComponent<BoxCollider2D>().offset = new Vector2(0, 1.5f);
            Door d = door.GetComponent<Door>();
            Set(d, "m_OpenSprite", Assets.Sprite("Door Open"));
            Set(d, "m_ShutSprite", Assets.Sprite("Door Shut"));
            Set(d, "m_RequiredKeys", 1);
            Wire(d, "m_OnUnlock", d, "Open", false);
            Wire(d, "m_OnUnlock", bell, "Activate", false);
            d.openDoor = "event:/Objects/Door_Open";
            d.closeDoor = "event:/Objects/Door_Close";

            GameObject key = Object("Key", null, typeof(GameObjectEntity), typeof(SpriteRenderer), typeof(Pickup));
            key.transform.position = new Vector3(16, 5.5f);
            key.GetComponent<SpriteRenderer>().sprite = Assets.Sprite("Key");
            key.GetComponent<Pickup>().pickupSound = "event:/Objects/Key_Pickup";

            // The platform graph, baked over the level's ground (the editor bakes it when the bounds are set).
            Navigation(-28, 1, 48, 12);
            if (preview)
                return;
            StudioEventEmitter emitter = Object("Stealth Music", null, typeof(StudioEventEmitter)).GetComponent<StudioEventEmitter>();
            emitter.Event = "event:/Music/Stealth";
            StealthMusicManager stealth = emitter.gameObject.AddComponent<StealthMusicManager>();
            stealth.m_Player = hero;
            stealth.m_Emitter = emitter;

            // Reinforcements answer the alarm bell: spawned out of sight, counted on the HUD.
            Spawner[] spawners = { Spawn("Spawner West", -26), Spawn("Spawner East", 44) };
            WaveManager wm = Reinforcements(hero, spawners);
            Set(wm, "m_TrackOnHUD", true);
            Wire(wm, "m_OnAllWavesComplete", hero, "LevelComplete", null);
            wm.OnWaveComplete.AddPersistentListener(hero, "WaveComplete");
            Set(bell, "m_GuardsToAnswerAlarm", wm);

            // Later on a berserk hunter comes for the player from a hidden spawn point.
            SpawnManager mobs = Object("Hunting Party", null, typeof(SpawnManager)).GetComponent<SpawnManager>();
            mobs.m_MaxLiveEnemies = 8;
            mobs.m_Target = hero;
            mobs.m_SpawnLocation = spawners;
            mobs.m_MobSpawner = new[] { new SpawnManager.MobSpawner { enemies = new[] { Prefabs.Footman }, options = SpawnManager.SPAWN_OPTIONS.START_TIME, timeUntilStart = 25 } };
        }

        /// <summary>
        /// The navigation generator over the given bounds, baked once the scene's colliders are live.
        /// </summary>
        public static void Navigation(float startX, float startY, float endX, float endY)
        {
            NavigationDataGenerator nav = Object("Navigation", null, typeof(NavigationDataGenerator)).GetComponent<NavigationDataGenerator>();
            nav.startX = startX;
            nav.startY = startY;
            nav.endX = endX;
            nav.endY = endY;
            SceneManager.sceneLoaded += Bake;
        }

        /// <summary>
        /// The editor's bake: once the level's colliders are live, the generator's OnValidate scans them, as it
        /// does in the editor when the designer sets its bounds (the scene then holds the baked graph).
        /// </summary>
        static void Bake(Scene scene, LoadSceneMode mode)
        {
            SceneManager.sceneLoaded -= Bake;
            foreach (NavigationDataGenerator nav in UnityEngine.Object.FindObjectsOfType<NavigationDataGenerator>())
                typeof(NavigationDataGenerator).GetMethod("OnValidate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(nav, null);
        }

        public static void Solid(string name, Vector2 centre, Vector2 size, int layer)
        {
            GameObject go = Object(name, null, typeof(BoxCollider2D), typeof(SpriteRenderer));
            go.layer = layer;
            go.transform.position = centre;
            go.GetComponent<BoxCollider2D>().size = size;
            go.GetComponent<SpriteRenderer>().sprite = Assets.Sprite(name);
        }

        /// <summary>A ladder standing on the ground at x: its trigger is Height tall, its foot (child 0) sits below it, as
        /// Ladder.OnValidate lays them out in the editor.</summary>
        public static void Ladder(float x)
        {
            GameObject ladder = Object("Ladder", null, typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(Ladder));
            ladder.layer = ProjectSettings.Ladder;
            ladder.transform.position = new Vector3(x, 3.5f);
            ladder.GetComponent<Ladder>().Height = 7;
            ladder.GetComponent<BoxCollider2D>().isTrigger = true;
            ladder.GetComponent<BoxCollider2D>().size = new Vector2(1, 7);
            GameObject foot = Object("Ladder Foot", ladder.transform, typeof(BoxCollider2D));
            foot.transform.localPosition = new Vector3(0, -3.75f);
            foot.GetComponent<BoxCollider2D>().size = new Vector2(1, 0.5f);
        }

        /// <summary>A torch at (x, y): its light raises a character in its line of sight to near, normal and far visibility within 6, 4
        /// and 2.5 of it.</summary>
        public static void Torch(float x, float y)
        {
            GameObject torch = Object("Torch", null, typeof(GameObjectEntity), typeof(SpriteRenderer), typeof(VisibilityModifierComponent));
            torch.transform.position = new Vector3(x, y);
            torch.GetComponent<SpriteRenderer>().sprite = Assets.Sprite("Torch");
            torch.GetComponent<VisibilityModifierComponent>().Value = new VisibilityModifierData { NearVisibilityDistance = 6, NormalVisibilityDistance = 4, FarVisiblityDistance = 2.5f, Conditions = VISIBILITYMODIFIERCONDITIONS.LINE_OF_SIGHT };
        }

        /// <summary>An alarm bell hanging at x.</summary>
        public static AlarmBell Bell(float x)
        {
            GameObject bell = Object("Alarm Bell", null, typeof(GameObjectEntity), typeof(SpriteRenderer), typeof(Animator), typeof(AnimationEventSound), typeof(AlarmBell));
            bell.transform.position = new Vector3(x, 1.5f);
            bell.GetComponent<Animator>().runtimeAnimatorController = Assets.BellController;
            Set(bell.GetComponent<AlarmBell>(), "m_Animator", bell.GetComponent<Animator>());
            return bell.GetComponent<AlarmBell>();
        }

        /// <summary>A wave manager sending one wave of two footmen at the target from the spawners, when started.</summary>
        public static WaveManager Reinforcements(Character target, Spawner[] spawners)
        {
            WaveManager wm = Object("Reinforcements", null, typeof(WaveManager)).GetComponent<WaveManager>();
            Set(wm, "m_Target", target);
            Set(wm, "m_SpawnLocation", spawners);
            Set(wm, "m_StartImmedietely", false);
            Set(wm, "m_Waves", new[] { new WaveManager.Wave { units = new[] { new WaveManager.Wave.Unit { characters = new[] { Prefabs.Footman, Prefabs.Footman }, alert = 30, countedTowardsWaveCompletion = true } } } });
            return wm;
        }

        public static Spawner Spawn(string name, float x)
        {
            GameObject go = Object(name, null, typeof(Spawner));
            go.transform.position = new Vector3(x, 0.5f);
            return go.GetComponent<Spawner>();
        }
    }
}
