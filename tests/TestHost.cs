using System;
using Example;
using Unity.Entities;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests
{
    /// <summary>Boots the example's host once, then lays out a test scene with its builders.</summary>
    public static class TestHost
    {
        static int s_Scene = -1;
        static Action s_Build;

        /// <summary>A scene of the test's own, laid out with the example's builders.</summary>
        public static void Load(Action build)
        {
            s_Build = build;
            Open(-1);
        }

        /// <summary>The example's title scene (scene 0).</summary>
        public static void Title() { Open(Scenes.TitleScene); }

        static void Open(int scene)
        {
            if (s_Scene < 0)
            {
                Host.Boot();
                s_Scene = SceneManager.AddScene("Test", () => s_Build());
            }
            EngineLoop.Reset();
            World.DisposeAllWorlds();
            World.Initialize(typeof(ElroMex.Character).Assembly);
            SceneManager.LoadScene(scene < 0 ? s_Scene : scene);
            EngineLoop.RunFrame();
        }

        public static void Frames(int n) { Host.Frames(n); }

        /// <summary>Holds a button for a few frames, as a pad press would.</summary>
        public static void Press(string button, int frames = 3)
        {
            Input.SetButton(button, true);
            Frames(frames);
            Input.SetButton(button, false);
        }
    }
}
