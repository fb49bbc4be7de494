// The build's scene list, laid out in code as a designer would in the editor.
using ElroMex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Example.Designer;

namespace Example
{
    /// <summary>
    /// Holds the scene indices, registers a builder for each scene, and builds the title scene's
    /// objects in code, with its buttons and settings tied to MainMenu methods by name.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The indices follow the order of the AddScene calls in Register: Title, Game, Preview.
        /// </summary>
        public const int TitleScene = 0, GameScene = 1, PreviewScene = 2;

        public static void Register()
        {
            SceneManager.AddScene("Title", Title);
            // Game and Preview are built by the same GameLevel.Build and differ only in its flag;
            // the level shown behind the title is the one built with true.
            SceneManager.AddScene("Game", () => GameLevel.Build(false));
            SceneManager.AddScene("Preview", () => GameLevel.Build(true));
        }

        /// <summary>Scene 0: the title. The previewer keeps the menu alive while it shows the level behind it.</summary>
        static void Title()
        {
            GameObject root = Object("ScenePreviewer");
            ScenePreviewer previewer = root.AddComponent<ScenePreviewer>();
            // The previewer is given the Preview scene, which is the level built with the flag set
            // to true.
            previewer.Scenes = new[] { PreviewScene };
            previewer.FadeUnder = Object("FadeUnder", root.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            previewer.FadeOver = Object("FadeOver", root.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            // Both fade images start black at alpha 0, so both are fully transparent at first.
            previewer.FadeUnder.color = previewer.FadeOver.color = new Color(0, 0, 0, 0);

            Object("EventSystem", root.transform, typeof(EventSystem));
            GameObject canvas = Object("Menu", root.transform, typeof(RectTransform), typeof(Canvas));
            MainMenu menu = canvas.AddComponent<MainMenu>();
            menu.GameScene = GameScene;
            previewer.UI = new[] { canvas };
            AdvancedButton start = Button<AdvancedButton>("Start", canvas.transform, menu, "StartGame");
            Button<AdvancedButton>("Exit", canvas.transform, menu, "Exit");
            // The + button steps by the given amount and the - button by its negative: volumes
            // move by 10, and the lighting, vsync, fullscreen and resolution settings move by 1.
            Setting(canvas.transform, menu, "m_Master", "Master Volume", "SwitchMasterVolume", 10);
            Setting(canvas.transform, menu, "m_Music", "Music Volume", "SwitchMusicVolume", 10);
            Setting(canvas.transform, menu, "m_SFX", "SFX Volume", "SwitchSFXVolume", 10);
            Setting(canvas.transform, menu, "m_AdvancedLighting", "Lighting", "SwitchLighting", 1);
            Setting(canvas.transform, menu, "m_Vsync", "Vsync", "SwitchVsync", 1);
            Setting(canvas.transform, menu, "m_Fullscreen", "Fullscreen", "SwitchFullscreen", 1);
            Setting(canvas.transform, menu, "m_Resolution", "Resolution", "SwitchResolution", 1);
            // The Start button kept above becomes the menu's default option.
            Set(canvas.AddComponent<DefaultMenuOption>(), "m_DefaultOption", start);

            // The music manager is created with no parent, so it sits outside the previewer's
            // root.
            Object("MusicManager", null, typeof(MusicManager)).GetComponent<MusicManager>().Music = "event:/Music/Theme";
        }

        /// <summary>A horizontal setting: a label, and "+"/"-" buttons that step it; showing the menu fills the label.</summary>
        static void Setting(Transform parent, MainMenu menu, string field, string name, string method, int step)
        {
            Text label = Object(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
            AdvancedButton up = Button<AdvancedButton>(name + " +", parent, menu, method, step);
            Button<AdvancedButton>(name + " -", parent, menu, method, -step);
            // Wires the + button's m_OnEnable to the same method, with a step of 0.
            Wire(up, "m_OnEnable", menu, method, 0);
            object control = Get(menu, field);
            Set(control, "Label", label);
            Set(control, "Selectable", up);
            // The control is assigned back to the menu field it was read from, after its Label and
            // Selectable are set.
            Set(menu, field, control);
        }
    }
}
