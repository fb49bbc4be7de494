/*
 * Keeps one persistent AudioManager that owns a pool of 128 child AudioSources set up for 3D
 * playback. The instance property loads and instantiates the "Audio_Manager" prefab from Resources
 * when none exists. PlayAudio hands a clip to the first idle source and can move it to a world
 * position first.
 */
using static ElroMex.HitboxManager;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    static AudioManager m_Instance;
    List<AudioSource> m_AudioSource = new List<AudioSource>(128);
    public Dictionary<AudioState, AudioClip[]> Library = new Dictionary<AudioState, AudioClip[]>();

    [SerializeField] public AudioClip[] m_SFX_Footsteps;
    [SerializeField] public AudioClip[] m_SFX_Pain;
    [SerializeField] public AudioClip[] m_SFX_Roll;
    [SerializeField] public AudioClip[] m_SFX_Other;

    public static AudioManager instance
    {
        get
        {
            if (m_Instance == null)
            {
                // Instantiating runs the copy's Awake, which registers it and builds its pool
                // before it is returned.
                return m_Instance = Instantiate(Resources.Load<AudioManager>("Audio_Manager"));
            }
            else
            {
                return m_Instance;
            }
        }
    }


    void Awake()
    {
        if (m_Instance == null)
            m_Instance = this;
        else
        {
            // A second manager destroys itself and skips pool creation, so only the first one
            // keeps its sources.
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        for (int i = 0; i < 128; i++)
            m_AudioSource.Add(CreateAudioSource(i));
    }

    AudioSource CreateAudioSource(int i)
    {
        var gameobj = new GameObject("audiosrc" + i, typeof(AudioSource));
        var aud = gameobj.GetComponent<AudioSource>();
        gameobj.transform.SetParent(transform, false);

        aud.playOnAwake = false;
        aud.volume = 1;
        // Fully 3D with linear rolloff, minimum distance 0 and maximum 24, so a clip fades to
        // silence 24 units from the listener.
        aud.spatialBlend = 1;
        aud.dopplerLevel = 1;
        aud.spread = 0;
        aud.rolloffMode = AudioRolloffMode.Linear;
        aud.minDistance = 0;
        aud.maxDistance = 24;
        aud.loop = false;
        return aud;
   }

    void OnEnable()
    {
        if (m_Instance == null)
            m_Instance = this;
        // Clearing first matters because Dictionary.Add throws on a duplicate key each time the
        // object is re-enabled.
        Library.Clear();
        Library.Add(AudioState.FOOTSTEP, m_SFX_Footsteps);
    }

    public static void PlayAudio(AudioClip clip, Vector3 position = default)
    {
        var list = instance.m_AudioSource;
        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].isPlaying)
            {
                // Vector3.zero is the default, so a sound asked for at the origin plays wherever
                // that source last stood.
                if(position != default)
                    list[i].transform.position = position;
                list[i].clip = clip;
                list[i].Play();
                // Only the first idle source is used. When all 128 are busy, the clip is not
                // played.
                return;
            }
        }
    }

    void OnDestroy()
    {
        if (m_Instance == this)
            m_Instance = null;
    }
}
