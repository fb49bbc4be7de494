using UnityEngine;
using UnityEngine.SceneManagement;
using BeardedManStudios.Forge.Networking.Unity;
using BeardedManStudios.Forge.Networking.Generated;

public class ChatMaker : MonoBehaviour
{
    private void Awake()
    {
        SceneManager.sceneLoaded += CreateInlineChat;
    }

    private void CreateInlineChat(Scene arg0, LoadSceneMode arg1)
    {
        // Unsubscribing first means only the next scene load creates a chat manager.
        // DontDestroyOnLoad keeps it through later loads.
        SceneManager.sceneLoaded -= CreateInlineChat;
        ChatManagerBehavior obj = NetworkManager.Instance.InstantiateChatManager();
        DontDestroyOnLoad(obj.gameObject);
    }
}
