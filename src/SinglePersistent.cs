/*
 * Keeps the first object for each name hash alive across scene loads and destroys any later object
 * with the same hash.
 */
using UnityEngine;
using System.Collections.Generic;

public class SinglePersistent : MonoBehaviour
{
    static List<int> instances = new List<int>(8);
    private static SinglePersistent instance;
    [SerializeField, HideInInspector] private int m_NameHash = 0;

    void Awake()
    {
        // The static list lasts for the whole run, so returning to a scene never creates a second
        // copy.
        if (!instances.Contains(m_NameHash))
        {
            instances.Add(m_NameHash);
            DontDestroyOnLoad(gameObject);

        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The hash is taken in the editor and serialized, so it is fixed at build time.
    /// </summary>
    void OnValidate() => m_NameHash = name.GetHashCode();
}
