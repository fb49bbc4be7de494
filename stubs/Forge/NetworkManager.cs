// Stand-in for Forge networking's NetworkManager (BeardedManStudios.Forge.Networking.Unity): the local server; its Instantiate methods clone the registered prefabs and start them as owned network objects.
using BeardedManStudios.Forge.Networking.Generated;
using UnityEngine;

namespace BeardedManStudios.Forge.Networking.Unity
{
    /// <summary>
    /// Exists only when a scene has one (Instance is null otherwise). This process is the server. The
    /// prefab arrays are designer values; InstantiateX(i) clones prefab i, starts the behaviour found in it
    /// and returns it, or logs an error and returns null when there is no such prefab or behaviour.
    /// </summary>
    public class NetworkManager : MonoBehaviour
    {
        public GameObject[] PlayerControllerPrefabs = new GameObject[0];
        public GameObject[] ChatManagerPrefabs = new GameObject[0];
        public GameObject[] ExampleProximityPlayerPrefabs = new GameObject[0];

        static NetworkManager s_Instance;

        public static NetworkManager Instance { get { return s_Instance != null ? s_Instance : null; } }

        public bool IsServer { get { return true; } }

        internal override void EngineAwake() { if (Instance == null) s_Instance = this; }

        public PlayerControllerBehavior InstantiatePlayerController(int index = 0, Vector3? position = null, Quaternion? rotation = null, bool sendTransform = true)
        {
            return Spawn<PlayerControllerBehavior>(PlayerControllerPrefabs, index, position, rotation);
        }

        public ChatManagerBehavior InstantiateChatManager(int index = 0, Vector3? position = null, Quaternion? rotation = null, bool sendTransform = true)
        {
            return Spawn<ChatManagerBehavior>(ChatManagerPrefabs, index, position, rotation);
        }

        public ExampleProximityPlayerBehavior InstantiateExampleProximityPlayer(int index = 0, Vector3? position = null, Quaternion? rotation = null, bool sendTransform = true)
        {
            return Spawn<ExampleProximityPlayerBehavior>(ExampleProximityPlayerPrefabs, index, position, rotation);
        }

        T Spawn<T>(GameObject[] prefabs, int index, Vector3? position, Quaternion? rotation) where T : NetworkBehavior
        {
            GameObject prefab = prefabs != null && index >= 0 && index < prefabs.Length ? prefabs[index] : null;
            if (prefab == null)
            {
                Debug.LogError("Forge: no " + typeof(T).Name + " prefab at index " + index);
                return null;
            }
            GameObject go = Instantiate(prefab, position ?? prefab.transform.position, rotation ?? prefab.transform.rotation);
            T behavior = go.GetComponentInChildren<T>();
            if (behavior == null)
            {
                Debug.LogError("Forge: prefab " + prefab.name + " has no " + typeof(T).Name);
                return null;
            }
            behavior.StartNetwork();
            return behavior;
        }
    }
}
