/*
 * Drives small scenes through TestHost and EngineLoop and checks how the presentation components
 * respond: the camera rig to stick input, footstep audio and FMOD events, aspect correction of
 * render textures, shader properties written by lightning and flicker, lighting maps, palette
 * swaps, blob shadows, parallax, the music manager and menu selection. Most tests build their
 * scene inside TestHost.Load, then advance frames and read results from components, materials or
 * private fields reached through Designer. Level is the shared setup and fills m_Player, so tests
 * that use m_Player must call it first. Input axes a test sets are put back to zero before it
 * asserts, so later frames start from rest.
 */
using System;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using ElroMex;
using Example;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Music, menu widgets, the camera, sound, lights and sprites as the scenes use them.</summary>
    public class PresentationTests
    {
        /// <summary>
        /// The Character found under the player prefab, set by Level; tests read positions from its
        /// parent transform.
        /// </summary>
        Character m_Player;

        /// <summary>Ground, the player at the origin and the level's camera rig following him, as GameLevel lays them out.</summary>
        void Level(Action more = null)
        {
            // The optional callback runs last inside the load, so the objects it adds can find the
            // player and the Main Camera by name.
            TestHost.Load(() =>
            {
                GameLevel.Solid("Ground", new Vector2(-6, -1), new Vector2(20, 2), ProjectSettings.Default);
                GameObject player = Prefabs.Player(new Vector3(0, 0));
                m_Player = player.GetComponentInChildren<Character>();
                GameObject cam = Designer.Object("Main Camera", null, typeof(Camera), typeof(ProCamera2D), typeof(ProCamera2DShake));
                // The camera starts at the player's origin plus the target offset (0, 2), with z
                // at -10 so it sits in front of the 2D scene.
                cam.transform.position = new Vector3(0, 2, -10);
                cam.GetComponent<Camera>().orthographic = true;
                cam.GetComponent<ProCamera2D>().CameraTargets.Add(new CameraTarget { TargetTransform = player.transform, TargetOffset = new Vector2(0, 2) });
                more?.Invoke();
            });
            // Every test that uses Level starts from a scene that has already run 30 frames.
            TestHost.Frames(30);
        }

        /// <summary>The first colours of the palette texture a renderer swaps its sprite's colours with (its _SwapTex).</summary>
        static Color[] SwapColours(Renderer renderer)
        {
            // Reads the swap texture's private m_Pixels array through Designer.Get and keeps only
            // its first two entries, which the palette test compares with the palettes' colour
            // arrays.
            return ((Color[])Designer.Get(TestHost.SwapTexture(renderer), "m_Pixels")).Take(2).ToArray();
        }

        [Fact]
        public void TheCameraLooksAheadOfThePlayersRunAndTheRightStickMovesIt()
        {
            Level();
            ProCamera2D rig = ProCamera2D.Instance;
            // Holding the left stick right for 60 frames must push the look-ahead offset past 0.5
            // in the running direction.
            TestHost.Hold("L_XAxis_1", 1, 60);
            Assert.True(rig.OffsetX > 0.5f);
            // With both right-stick axes at -1 for 60 frames, the X offset is expected to move
            // left to between -10 and -8 and the Y offset to rise to between 5 and 6, so a
            // negative vertical stick value raises the view.
            Input.SetAxis("R_XAxis_1", -1);
            Input.SetAxis("R_YAxis_1", -1);
            TestHost.Frames(60);
            Input.SetAxis("R_XAxis_1", 0);
            Input.SetAxis("R_YAxis_1", 0);
            Assert.InRange(rig.OffsetX, -10f, -8f);
            Assert.InRange(rig.OffsetY, 5f, 6f);
        }

        [Fact]
        public void RunningPlaysFootstepsFromThePoolAndStartsTheFootstepEvent()
        {
            Level();
            Transform player = m_Player.transform.parent;
            AudioSource step = null;
            // TestHost.Logged captures log output during the run; the loop stops on the first
            // frame in which any AudioSource is playing, after at most 60 frames.
            string log = TestHost.Logged(() =>
            {
                Input.SetAxis("L_XAxis_1", 1);
                for (int i = 0; i < 60 && step == null; i++)
                {
                    TestHost.Frames(1);
                    step = UnityEngine.Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.isPlaying);
                }
                Input.SetAxis("L_XAxis_1", 0);
            });
            // The playing source must carry one of the AudioManager's footstep clips and be within
            // half a unit of the player's x, which shows it was placed at the runner.
            Assert.Contains(step.clip, AudioManager.instance.m_SFX_Footsteps);
            Assert.Equal(player.position.x, step.transform.position.x, 0.5f);
            Assert.Contains("FMOD: start event:/Player/Footstep", log);
        }

        [Fact]
        public void AspectCorrectionSizesItsTexturesToTheScreenAndZoomsIn1440Screens()
        {
            // The screen's resolution and mode are saved and restored in finally, so the 3440 x
            // 1440 setting lasts only while the scene loads.
            Resolution screen = Screen.currentResolution;
            FullScreenMode mode = Screen.fullScreenMode;
            RenderTexture target = new RenderTexture(1920, 1080, 0), zoom = new RenderTexture(1920, 1080, 0);
            GameObject cam = null;
            Screen.SetResolution(3440, 1440, mode, 60);
            try
            {
                TestHost.Load(() =>
                {
                    cam = Designer.Object("Main Camera", null, typeof(Camera), typeof(ProCamera2DPixelPerfect), typeof(AspectCorrection));
                    cam.GetComponent<AspectCorrection>().RenderTextures = new[] { target };
                    OscillateZoom pulse = Designer.Object("Zoom Pulse", null, typeof(OscillateZoom)).GetComponent<OscillateZoom>();
                    pulse.m_Texture = zoom;
                    pulse.m_Transform = pulse.transform;
                });
            }
            finally { Screen.SetResolution(screen.width, screen.height, mode, screen.refreshRate); }
            // AspectCorrection keeps the texture's 1080 height and widens it to the screen aspect:
            // 1080 × 3440 / 1440 = 2580.
            Assert.Equal(new[] { 2580, 1080 }, new[] { target.width, target.height });
            // On this 1440-high screen the pixel-perfect zoom is expected to be 2, with the camera
            // left enabled.
            Assert.Equal(2, cam.GetComponent<ProCamera2DPixelPerfect>().Zoom);
            Assert.True(cam.GetComponent<Camera>().enabled);
            // The OscillateZoom texture takes the full screen size instead.
            Assert.Equal(new[] { 3440, 1440 }, new[] { zoom.width, zoom.height });
        }

        [Fact]
        public void LightningStrikesAndFlickerVaryTheirLightsOverTime()
        {
            // Both lightning renderers share the sky material, so reading one property on it shows
            // what LightingEffect writes; the lamp starts at strength 2.
            Material sky = new Material(Shader.Find("Lightning")), lamp = new Material(Shader.Find("Flicker"));
            lamp.SetFloat("_Strength", 2);
            Renderer lampRenderer = null;
            LightningEffect storm = null;
            TestHost.Load(() =>
            {
                storm = Designer.Object("Storm", null, typeof(LightningEffect)).GetComponent<LightningEffect>();
                // Each renderer is named after the private LightningEffect field it fills and is
                // assigned to that field through Designer.Set.
                foreach (string light in new[] { "m_AdditiveLightRenderer", "m_MultiplyLightRenderer" })
                {
                    Renderer r = Designer.Object(light, storm.transform, typeof(SpriteRenderer)).GetComponent<Renderer>();
                    Designer.Set(r, "m_SharedMaterial", sky);
                    Designer.Set(storm, light, r);
                }
                lampRenderer = Designer.Object("Lamp", null, typeof(SpriteRenderer), typeof(FlickerEffect)).GetComponent<Renderer>();
                Designer.Set(lampRenderer, "m_SharedMaterial", lamp);
                Designer.Set(lampRenderer.GetComponent<FlickerEffect>(), "m_LightRenderer", new[] { lampRenderer });
            });
            int lightning = Shader.PropertyToID("_Lightning"), strength = Shader.PropertyToID("_Strength");
            // Waits up to 3000 frames for the first strike, which shows as _Lightning leaving 0; a
            // strike sets it to 0.75, and 20 frames later it is back at 0.
            for (int i = 0; i < 3000 && sky.GetFloat(lightning) == 0; i++) TestHost.Frames(1);
            Assert.Equal(0.75f, sky.GetFloat(lightning));
            TestHost.Frames(20);
            Assert.Equal(0f, sky.GetFloat(lightning));
            // A strike cut short by deactivating the storm does not stop the later ones.
            for (int i = 0; i < 3000 && sky.GetFloat(lightning) == 0; i++) TestHost.Frames(1);
            storm.gameObject.SetActive(false);
            TestHost.Frames(1);
            storm.gameObject.SetActive(true);
            // Clearing the value by hand means the next wait can end only on a strike started
            // after reactivation, not on a value left over from the interrupted one.
            sky.SetFloat(lightning, 0);
            for (int i = 0; i < 3000 && sky.GetFloat(lightning) == 0; i++) TestHost.Frames(1);
            Assert.Equal(0.75f, sky.GetFloat(lightning));

            // renderer.material gives the lamp its own material instance, so the flicker changes
            // the strength there every frame, within 0 to 2, while the shared lamp material keeps
            // its 2.
            float flicker = lampRenderer.material.GetFloat(strength);
            TestHost.Frames(1);
            Assert.NotEqual(flicker, lampRenderer.material.GetFloat(strength));
            Assert.InRange(lampRenderer.material.GetFloat(strength), 0f, 2f);
            Assert.Equal(2f, lamp.GetFloat(strength));
        }

        [Fact]
        public void ALightingEventWithTheMapsAlreadyInPlaceKeepsThem()
        {
            Level();
            LightingData data = ScriptableObject.CreateInstance<LightingData>();
            data.NormalMap = new Texture2D(1, 1);
            data.EmissionMap = new Texture2D(1, 1);
            // The same event, with both maps already set on the LightingData, is applied twice;
            // after the second call the player must still hold the very same texture objects,
            // neither replaced nor cleared.
            AnimationEvent e = new AnimationEvent { objectReferenceParameter = data };
            m_Player.UpdateLightingData(e);
            m_Player.UpdateLightingData(e);
            Assert.Same(data.NormalMap, m_Player.m_NormalMap);
            Assert.Same(data.EmissionMap, m_Player.m_EmissionMap);
        }

        [Fact]
        public void AnEclipseLightWiderThanTallGetsMapsOfItsAspect()
        {
            PerPixelLight2D light = null;
            TestHost.Load(() =>
            {
                Designer.Object("Main Camera", null, typeof(Camera), typeof(CameraBounds));
                Designer.Object("Occluder Camera", null, typeof(Camera), typeof(OccluderCamera));
                light = Designer.Object("Light", null, typeof(SpriteRenderer), typeof(PerPixelLight2D)).GetComponent<PerPixelLight2D>();
                light.ShadowType = PerPixelLight2D.CasterType.ECLIPSE_SHADOW;
                light.transform.localScale = new Vector3(1.1f, 1, 1);
            });
            TestHost.Frames(2);
            // After two frames the private m_ShadowMap keeps a width of 256, and its height
            // follows the 1.1 by 1 scale: 256 / 1.1 ≈ 232.7, which the test expects as 233.
            RenderTexture map = (RenderTexture)Designer.Get(light, "m_ShadowMap");
            Assert.Equal(new[] { 256, 233 }, new[] { map.width, map.height });
        }

        [Fact]
        public void CharactersAndPaletteSpritesTakeTheirPalettesColours()
        {
            SpriteRenderer banner = null;
            Level(() =>
            {
                // The footman is added inside the load, so it also runs through Level's 30 frames
                // before the palettes are checked.
                Prefabs.FootmanAt("Footman", new Vector3(6, 0), 0.1f, -1, false);
                banner = Designer.Object("Banner", null, typeof(SpriteRenderer), typeof(AssignPalette)).GetComponent<SpriteRenderer>();
                banner.GetComponent<AssignPalette>().Palette = Assets.FootmanPalette;
            });
            // Each renderer's swap texture must start with its palette's colours: the footman and
            // the banner reach the footman palette by different routes, and the player keeps the
            // player palette.
            Assert.Equal(Assets.FootmanPalette.Colors, SwapColours(Host.Find("Footman Sprite").GetComponent<Renderer>()));
            Assert.Equal(Assets.PlayerPalette.Colors, SwapColours(m_Player.GetComponent<Renderer>()));
            Assert.Equal(Assets.FootmanPalette.Colors, SwapColours(banner));
        }

        [Fact]
        public void TheBlobShadowFollowsItsCharactersGroundAndParallaxFollowsTheCamera()
        {
            Parallax hills = null;
            Level(() =>
            {
                // A second, lower ground strip lets the player run off the first ground and drop
                // onto it.
                GameLevel.Solid("Low Ground", new Vector2(14, -3), new Vector2(20, 2), ProjectSettings.Default);
                hills = Designer.Object("Hills", null, typeof(SpriteRenderer), typeof(Parallax)).GetComponent<Parallax>();
                hills.transform.position = new Vector3(0, 4, 5);
                hills.target = Host.Find("Main Camera").transform;
                hills.yBias = 0.5f;
                Designer.Set(hills.GetComponent<Renderer>(), "m_SharedMaterial", new Material(Shader.Find("Parallax")));
            });
            TestHost.Hold("L_XAxis_1", 1, 60);
            TestHost.Frames(60);
            Transform player = m_Player.transform.parent;
            // After 60 frames of running right and 60 more to settle, the player must be past x 5
            // and below -1.9, that is, on the low ground.
            Assert.True(player.position.x > 5 && player.position.y < -1.9f);
            // Single requires exactly one BlobShadow whose parent is this Character; it must match
            // the player's x and rest near the lower ground, between -2.6 and -1.85.
            Transform shadow = UnityEngine.Object.FindObjectsOfType<BlobShadow>().Single(s => s.parent == m_Player).transform;
            Assert.Equal(player.position.x, shadow.position.x, 0.01f);
            Assert.InRange(shadow.position.y, -2.6f, -1.85f);
            Transform cam = hills.target;
            Assert.Equal(cam.position.x, hills.transform.position.x, 0.1f);
            // With yBias 0.5 the hills' y is expected halfway between their starting height of 4
            // and the camera's y, while their x tracks the camera's x.
            Assert.Equal((4 + cam.position.y) / 2, hills.transform.position.y, 0.1f);
        }

        [Fact]
        public void FirstMusicManagerPlaysItsEventOnceAndLaterCopiesGo()
        {
            // EngineLoop and RuntimeManager are reset so that objects and FMOD instances left by
            // earlier tests are not counted.
            EngineLoop.Reset();
            RuntimeManager.ResetState();
            GameObject first = new GameObject("Music");
            // Each object stays inactive until Music is set, so the manager's startup code, which
            // Unity runs on activation, already sees the event path.
            first.SetActive(false);
            first.AddComponent<MusicManager>().Music = "event:/Music/Theme";
            first.SetActive(true);
            GameObject second = new GameObject("Music copy");
            second.SetActive(false);
            second.AddComponent<MusicManager>().Music = "event:/Music/Theme";
            second.SetActive(true);
            MusicManager.MusicPower = 0.5f;
            EngineLoop.RunFrame();

            // Only one playing instance of the theme may exist; Unity's overloaded == reports the
            // destroyed copy as null, while the first manager survives.
            Assert.Single(RuntimeManager.Instances, i => i.Path == "event:/Music/Theme" && i.IsPlaying);
            Assert.Equal(0.5f, MusicManager.MusicPower);
            Assert.True(first != null);
            Assert.True(second == null);
        }

        [Fact]
        public void AdvancedButtonRaisesItsSelectAndDeselectEventsAndMenusSelectTheirDefault()
        {
            EngineLoop.Reset();
            new GameObject("EventSystem", typeof(EventSystem));
            GameObject menu = new GameObject("Menu");
            // The menu stays inactive while its button, events and DefaultMenuOption are wired, so
            // its activation is the first thing that selects anything.
            menu.SetActive(false);
            menu.AddComponent<Image>();
            AdvancedButton first = menu.AddComponent<AdvancedButton>();
            AdvancedButton other = new GameObject("Other", typeof(Image), typeof(AdvancedButton)).GetComponent<AdvancedButton>();
            int selected = 0, deselected = 0;
            UnityEvent onSelect = new UnityEvent(), onDeselect = new UnityEvent();
            onSelect.AddListener(() => selected++);
            onDeselect.AddListener(() => deselected++);
            // Designer.Set writes the counting events into the button's private event fields.
            Designer.Set(first, "m_OnSelectEvent", onSelect);
            Designer.Set(first, "m_OnDeselectEvent", onDeselect);
            Designer.Set(menu.AddComponent<DefaultMenuOption>(), "m_DefaultOption", first);

            menu.SetActive(true);
            // Activating the menu must select its default option, which is the button on the menu
            // object itself; the select event may fire more than once, so the test only requires
            // at least one call.
            Assert.Same(menu, EventSystem.current.currentSelectedGameObject);
            Assert.True(selected >= 1);
            // Moving the selection to another button must raise the deselect event exactly once.
            EventSystem.current.SetSelectedGameObject(other.gameObject);
            Assert.Equal(1, deselected);
        }
    }
}
