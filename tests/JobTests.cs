/*
 * Runs the game as a player would, through the title menu, the settings buttons, a command script
 * and small levels built in code. It checks what each action leaves behind in scenes, audio buses,
 * cameras, saved settings and objects. TestHost advances whole frames and holds input, while
 * EventSystem.Click presses buttons that Host.Find locates by name. Each check therefore waits for
 * the frames its effect needs.
 */
using System.Globalization;
using System.IO;
using ElroMex;
using Example;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The player's jobs, from the menu into the level, as the example lays them out.</summary>
    public class JobTests
    {
        [Fact]
        public void TheMenusStartButtonLeavesTheMenuForTheLevelWhereTheTimedHunterComes()
        {
            TestHost.Title();
            // Long enough for the previews to load their guards several times.
            TestHost.Frames(1800);
            Assert.NotNull(Host.Find("Menu"));
            Assert.True(EventSystem.Click(Host.Find("Start")));
            // Into the level, then out of the first guard's sight until the hunter is due (25 s in).
            TestHost.Frames(70);
            TestHost.Hold("L_XAxis_1", -0.5f, 90);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.Null(Host.Find("Menu"));
            Assert.Null(Host.Find("ScenePreviewer"));
            Assert.NotNull(Host.Find("Player"));
            // After the click, 70 + 90 + 1450 frames come to 1610, about 26.8 s at 60 frames a
            // second, just past the hunter's 25 s.
            TestHost.Frames(1450);
            Assert.NotNull(Host.Find("Footman(Clone)"));
        }

        [Fact]
        public void AVolumeSettingStepsItsBusAndLabelAndIsKeptForTheNextRun()
        {
            // Writes a script for Program.Main to run: settle for 30 frames, press Master Volume's
            // minus button once, then quit. The run starts with no settings file.
            string commands = Path.Combine(Path.GetTempPath(), "volume-step.txt");
            File.WriteAllLines(commands, new[] { "frames 30", "click Master Volume -", "quit" });
            File.Delete(PlayerPrefs.Path);
            float before = MainMenu.Settings.MasterVolume;
            EngineLoop.Reset();
            Program.Main(new[] { commands });
            // One step lowers the volume by 0.1, clamped to 0..1. From 1 it becomes 0.9, labelled
            // [90]; from 0.05 it becomes 0, labelled [00] by the two-digit format. The same value
            // must reach the FMOD master bus and be saved in round-trip invariant form.
            float after = Mathf.Clamp01(before - 0.1f);
            Assert.Equal(after, MainMenu.Settings.MasterVolume, 4);
            RuntimeManager.GetBus("bus:/Master").getVolume(out float volume);
            Assert.Equal(after, volume, 4);
            Assert.Equal("Master Volume [" + Mathf.RoundToInt(after * 100).ToString("00") + "]", Host.Find("Master Volume").GetComponent<Text>().text);
            Assert.Contains("MasterVolume=" + after.ToString("R", CultureInfo.InvariantCulture), File.ReadAllLines(PlayerPrefs.Path));
        }

        [Fact]
        public void TheLightingSettingSwapsTheCamerasLayersAndTurnsTheBlurCameraOffAndOn()
        {
            // Lighting + must change the main camera's culling mask and leave the first child
            // camera of CameraQualitySettings active exactly when AdvancedLighting is on. Lighting
            // - must restore the original mask.
            TestHost.Title();
            TestHost.Frames(30);
            Camera cam = Camera.main;
            int before = cam.cullingMask;
            EventSystem.Click(Host.Find("Lighting +"));
            Assert.NotEqual(before, cam.cullingMask);
            GameObject blur = cam.GetComponent<CameraQualitySettings>().ChildCameras[0];
            Assert.Equal(MainMenu.Settings.AdvancedLighting, blur.activeSelf);
            EventSystem.Click(Host.Find("Lighting -"));
            Assert.Equal(before, cam.cullingMask);
            Assert.Equal(MainMenu.Settings.AdvancedLighting, blur.activeSelf);
        }

        [Fact]
        public void ThePlayerWalksWithTheStickAndStopsWithoutIt()
        {
            // After settling, 60 frames of full right stick must carry the player past x 1. The
            // next 60 frames without input may add at most 0.5, so he stops rather than gliding
            // on.
            TestHost.Load(() =>
            {
                GameLevel.Solid("Ground", new Vector2(0, -1), new Vector2(40, 2), ProjectSettings.Default);
                Prefabs.Player(new Vector3(0, 0));
            });
            Transform player = Host.Find("Player").transform;
            TestHost.Frames(30);
            TestHost.Hold("L_XAxis_1", 1, 60);
            float walked = player.position.x;
            Assert.True(walked > 1);
            TestHost.Frames(60);
            Assert.InRange(player.position.x, walked, walked + 0.5f);
        }

        [Fact]
        public void ThePlayerPicksUpAKeyAndUnlocksADoorWithIt()
        {
            // The key sits at (0.5, 0.5) beside the player at the origin, and the door at x 2.5
            // needs one key, with its unlock event wired to its own Open. The first Interact picks
            // the key up and removes it. The second unlocks the door, which shows as its collider
            // turning off.
            TestHost.Load(() =>
            {
                GameLevel.Solid("Ground", new Vector2(0, -1), new Vector2(40, 2), ProjectSettings.Default);
                Prefabs.Player(new Vector3(0, 0));
                GameObject key = Designer.Object("Key", null, typeof(Unity.Entities.GameObjectEntity), typeof(SpriteRenderer), typeof(Pickup));
                key.transform.position = new Vector3(0.5f, 0.5f);
                GameObject door = Designer.Object("Door", null, typeof(Unity.Entities.GameObjectEntity), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Door));
                door.transform.position = new Vector3(2.5f, 0);
                Door d = door.GetComponent<Door>();
                Designer.Set(d, "m_RequiredKeys", 1);
                Designer.Wire(d, "m_OnUnlock", d, "Open", false);
            });
            Character player = Host.Find("Player").GetComponentInChildren<Character>();
            BoxCollider2D doorway = Host.Find("Door").GetComponent<BoxCollider2D>();
            TestHost.Frames(80);
            Assert.True(doorway.enabled);
            TestHost.Interact();
            Assert.Equal(1, player.Keys);
            Assert.Null(Host.Find("Key"));
            TestHost.Interact();
            Assert.False(doorway.enabled);
        }
    }
}
