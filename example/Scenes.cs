// The build's scene list, laid out in code as a designer would in the editor.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Scenes
    {
        public static void Register()
        {
            SceneManager.AddScene("Title", Title);
        }

        /// <summary>Scene 0: the title.</summary>
        static void Title()
        {
            new GameObject("Update Manager", typeof(UpdateManager));
        }
    }
}
