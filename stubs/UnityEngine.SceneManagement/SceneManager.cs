// Stand-in for UnityEngine.SceneManagement (engine): scenes the host registered, loaded by build index.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int m_Index;
        public string name { get { return SceneManager.s_Scenes[m_Index].name; } }
    }

    /// <summary>Loads a registered scene at the end of the frame: destroys what is not kept, builds, wakes, raises sceneLoaded.</summary>
    public static class SceneManager
    {
        internal static readonly List<(string name, Action build)> s_Scenes = new List<(string, Action)>();
        static int s_Active = -1, s_Pending = -1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Host entry: adds a scene to the build list; <paramref name="build"/> lays out its objects.</summary>
        public static int AddScene(string name, Action build) { s_Scenes.Add((name, build)); return s_Scenes.Count - 1; }

        public static Scene GetActiveScene() { return new Scene { m_Index = s_Active }; }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= s_Scenes.Count) { Debug.LogError("Scene with build index " + sceneBuildIndex + " is not in the build list"); return; }
            s_Pending = sceneBuildIndex;
        }

        internal static void LoadPending()
        {
            if (s_Pending < 0) return;
            int index = s_Pending;
            s_Pending = -1;
            LoadNow(index);
        }

        internal static void LoadNow(int index)
        {
            foreach (GameObject go in GameObject.s_All.ToArray())
                if (go.transform.m_Parent == null && !go.m_DontDestroy) EngineLoop.DestroyNow(go);
            s_Active = index;
            EngineLoop.s_Defer++;
            try { s_Scenes[index].build(); }
            finally { EngineLoop.s_Defer--; }
            EngineLoop.FlushAwake();
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }
    }
}
