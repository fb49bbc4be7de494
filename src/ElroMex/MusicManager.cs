/*
 * Keeps a single music event playing across scene loads and lets other code start, stop, read or
 * set its PlayerDead and MusicPower parameters through static members without holding a reference.
 * The first instance to wake creates and starts the event from the Music path, and any later copy
 * destroys itself. With no instance, the setters, Play and Stop do nothing and the getters return
 * 0.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

namespace ElroMex
{
     public class MusicManager : MonoBehaviour
    {
        private static MusicManager m_Instance;
        private EventInstance PlayMusic;
        [EventRef]
        public string Music = "";

        public static float PlayerDead
        {

            get { return m_Instance?.GetParameter("PlayerDead") ?? 0; }
            set { m_Instance?.PlayMusic.setParameterByName("PlayerDead", value); }
        }

        public static float MusicPower
        {

            get { return m_Instance?.GetParameter("MusicPower") ?? 0; }
            set { m_Instance?.PlayMusic.setParameterByName("MusicPower", value); }
        }

        void Awake()
        {
            
            if (m_Instance == null)
            {
                //FMOD music startup
                PlayMusic = RuntimeManager.CreateInstance(Music);
                PlayMusic.start();
                PlayMusic.setParameterByName("MusicPower", 0.0f);

                // Kept across scene loads so the music is not cut off when a scene changes.
                DontDestroyOnLoad(gameObject);
                m_Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        float GetParameter(string name)
        {
            float value;
            m_Instance.PlayMusic.getParameterByName(name, out  value);
            return value;
        }

        public static void Stop()
        {
            if (m_Instance != null)
            {
                // Fades out as the event allows, and Play restarts this same instance.
                m_Instance.PlayMusic.stop(STOP_MODE.ALLOWFADEOUT);
            }
        }
        public static void Play()
        {
            if (m_Instance != null)
            {
                m_Instance.PlayMusic.start();
            }
        }
    }
}
