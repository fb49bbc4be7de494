/*
 * On the first scene load, creates the networked chat manager through the Forge NetworkManager and
 * keeps it alive across later scene changes. It then unsubscribes, so only one chat manager is
 * made per ChatMaker.
 */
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

    private void CreateInlineChat(Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= CreateInlineChat;
        ChatManagerBehavior chatManager = NetworkManager.Instance.InstantiateChatManager();
        DontDestroyOnLoad(chatManager.gameObject);
    }
}
