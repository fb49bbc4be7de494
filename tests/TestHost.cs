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

        /// <summary>Holds an axis at <paramref name="value"/> for some frames, then lets go.</summary>
        public static void Hold(string axis, float value, int frames)
        {
            Input.SetAxis(axis, value);
            Frames(frames);
            Input.SetAxis(axis, 0);
        }

        /// <summary>D-pad up: the player's interact input.</summary>
        public static void Interact()
        {
            Hold("DPad_YAxis_1", -1, 3);
            Frames(3);
        }

        /// <summary>The palette texture a renderer swaps its sprite's colours with (its _SwapTex), as its property block holds it.</summary>
        public static object SwapTexture(Renderer renderer)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);
            return ((System.Collections.Generic.Dictionary<int, object>)Example.Designer.Get(block, "m_Values"))[Shader.PropertyToID("_SwapTex")];
        }

        /// <summary>What the game logs (analytics events and the stand-ins' reports included) while <paramref name="act"/> runs.</summary>
        public static string Logged(Action act)
        {
            System.IO.TextWriter console = Console.Out;
            System.IO.StringWriter log = new System.IO.StringWriter();
            Console.SetOut(log);
            try { act(); }
            finally { Console.SetOut(console); }
            return log.ToString();
        }
    }
}
