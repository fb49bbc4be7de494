/*
 * Drives the main menu: launching scenes, quitting, and the option rows for fullscreen,
 * resolution, vsync, lighting and the three FMOD bus volumes. Each Switch method takes a direction
 * or change value. A value of zero mostly syncs the row's label to the current state, and a
 * nonzero value applies a change. Lighting and the volumes persist through the nested Settings
 * class over PlayerPrefs, which ExitGame saves before quitting. After most changes, a coroutine
 * waits briefly and then refocuses the changed row in the EventSystem.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Analytics;
using ElroMex;
using UnityEngine.UI;
using FMODUnity;
using FMOD.Studio;

public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Static PlayerPrefs-backed options that default to advanced lighting on and every volume at
    /// 1. The lighting flag is stored as 1 or 0, and any other stored integer reads as false.
    /// </summary>
    public class Settings
    {
        public static bool AdvancedLighting
        {
            get { return PlayerPrefs.GetInt("AdvancedLighting", 1) == 1;}
            set { PlayerPrefs.SetInt("AdvancedLighting", value ? 1 : 0); }
        }

        public static float MasterVolume
        {
            get { return PlayerPrefs.GetFloat("MasterVolume", 1f); }
            set { PlayerPrefs.SetFloat("MasterVolume", value); }
        }

        public static float MusicVolume
        {
            get { return PlayerPrefs.GetFloat("MusicVolume", 1f); }
            set { PlayerPrefs.SetFloat("MusicVolume", value); }
        }

        public static float SFXVolume
        {
            get { return PlayerPrefs.GetFloat("SFXVolume", 1f); }
            set { PlayerPrefs.SetFloat("SFXVolume", value); }
        }
    }

    /// <summary>
    /// A single static wait of 0.11 seconds, reused by every SwitchSelection coroutine.
    /// </summary>
    static WaitForSeconds m_Wait = new WaitForSeconds(0.11f);

    /// <summary>
    /// Runs before the first scene loads, so device stats are off and user tracking is limited
    /// before any analytics is sent.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void InitAnalytics()
    {
        Analytics.deviceStatsEnabled = false;
        Analytics.limitUserTracking = true;
    }


    /// <summary>
    /// Scene number that StartGame passes to ScenePreviewer.LoadScene.
    /// </summary>
    public int GameScene;

    [SerializeField]
    private HorizontalControl m_Fullscreen;

    [SerializeField]
    private HorizontalControl m_Resolution;

    [SerializeField]
    private HorizontalControl m_Vsync;

    [SerializeField]
    private HorizontalControl m_AdvancedLighting;

    [SerializeField]
    private HorizontalControl m_Master;

    [SerializeField]
    private HorizontalControl m_Music;

    [SerializeField]
    private HorizontalControl m_SFX;

    /// <summary>
    /// Index into Screen.resolutions that is never negative; uses wrap it modulo the list length.
    /// </summary>
    private int m_CurrentResolution;

    private void Start()
    {
        MusicManager.MusicPower = 0;
    }

    private void OnEnable()
    {
    }

    public void StartGame()
    {
        ScenePreviewer.LoadScene(GameScene);
        // AliveCount is static, so it is zeroed here to keep a previous run's count out of the
        // loaded scene.
        ElroMex.Enemy.AliveCount = 0;
    }

    public void PlayAct(int scene)
    {
        ScenePreviewer.LoadScene(scene);
        ElroMex.Enemy.AliveCount = 0;
    }

    public void Exit()
    {
        ExitGame();
    }

    /// <summary>
    /// Static so it can be called without a menu instance. Time.time reports seconds since startup
    /// as time_played, and the events are flushed before the app quits.
    /// </summary>
    public static void ExitGame()
    {
        PlayerPrefs.Save();
        AnalyticsEvent.GameOver(null, new System.Collections.Generic.Dictionary<string, object>() { { "time_played", Time.time } });
        Analytics.FlushEvents();
        Application.Quit();
    }

    public void ResetCameras()
    {
        // Turning the main camera off and on again reruns its disable and enable handlers.
        Camera cam = Camera.main;
        if (cam != null)
        {
            cam.gameObject.SetActive(false);
            cam.gameObject.SetActive(true);
        }
    }

    public void SwitchResolution(int direction)
    {
        if (Screen.resolutions.Length == 0)
        {
            m_Resolution.Selectable.interactable = false;
            m_Resolution.Label.text = "Unavailable";
            return;
        }

        // With direction 0, finds the first entry matching the current width and height, ignoring
        // refresh rate. If no entry matches, the old index is kept.
        if (direction == 0)
        {
            Resolution current = Screen.currentResolution;

            for (int i = 0; i < Screen.resolutions.Length; i++)
            {
                Resolution res = Screen.resolutions[i];
                if (res.width == current.width && res.height == current.height)
                {
                    m_CurrentResolution = i;
                    break;
                }
            }

            m_Resolution.Label.text = current.width + "x" + current.height;
        }
        else
        {
            // Clamped only at the bottom, and the modulo wraps upward. With 5 resolutions, index 4
            // plus 1 gives 5, which selects entry 0. Stepping down from 0 stays at 0 and does not
            // wrap.
            m_CurrentResolution = Mathf.Max(0, m_CurrentResolution + direction);

            Resolution res = Screen.resolutions[m_CurrentResolution % Screen.resolutions.Length];
            StartCoroutine(SwitchSelection(m_Resolution));

            m_Resolution.Label.text = res.width + "x" + res.height;
            // Keeps the current fullscreen mode and applies this entry's refresh rate.
            Screen.SetResolution(res.width, res.height, Screen.fullScreenMode, res.refreshRate);
        }
    }

    public void SwitchVsync(int direction)
    {
        if (direction != 0)
        {
            // 1 - x flips 0 to 1 and 1 to 0.
            QualitySettings.vSyncCount = 1 - QualitySettings.vSyncCount;
            StartCoroutine(SwitchSelection(m_Vsync));
        }
        m_Vsync.Label.text = QualitySettings.vSyncCount == 0 ? "Vsync OFF" : "Vsync ON";
    }

    public void SwitchFullscreen(int direction)
    {
        if (direction == 0)
        {
            // With direction 0, every non-windowed mode is normalized to FullScreenWindow, so the
            // row only ever shows two states.
            FullScreenMode mode = Screen.fullScreenMode == FullScreenMode.Windowed ? FullScreenMode.Windowed : FullScreenMode.FullScreenWindow;
            Screen.fullScreenMode = mode;

            m_Fullscreen.Label.text = mode == FullScreenMode.Windowed ? "Windowed" : "Fullscreen";
        }
        else
        {
            // Any nonzero direction toggles, whatever its sign.
            FullScreenMode mode = Screen.fullScreenMode == FullScreenMode.Windowed ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
            Screen.fullScreenMode = mode;

            m_Fullscreen.Label.text = mode == FullScreenMode.Windowed ? "Windowed" : "Fullscreen";
            StartCoroutine(SwitchSelection(m_Fullscreen));
        }
    }

    public void SwitchMasterVolume(int change)
    {
        // The change is in percent. Change 5 on a stored 0.80 gives 0.85, which is clamped, stored
        // and shown as [85]. The "00" format pads 5 to "05", while 100 prints as "100". Change 0
        // reapplies the stored volume to the bus.
        m_Master.Label.text = "Master Volume [" + Mathf.RoundToInt((Settings.MasterVolume = SwitchVolume("bus:/Master", Settings.MasterVolume + (change / 100f))) * 100).ToString("00") + "]";
    }

    public void SwitchMusicVolume(int change)
    {
        m_Music.Label.text = "Music Volume [" + Mathf.RoundToInt((Settings.MusicVolume = SwitchVolume("bus:/Master/Music", Settings.MusicVolume + (change / 100f)))*100).ToString("00") + "]";
    }

    public void SwitchSFXVolume(int change)
    {
        m_SFX.Label.text = "SFX Volume [" + Mathf.RoundToInt((Settings.SFXVolume = SwitchVolume("bus:/Master/SFX", Settings.SFXVolume + (change / 100f))) * 100).ToString("00") + "]";
    }

    /// <summary>
    /// Clamps to 0..1 before setting the bus and returns the clamped value, so callers store
    /// exactly what the bus received.
    /// </summary>
    private float SwitchVolume(string busName, float volume)
    {
        Bus bus = RuntimeManager.GetBus(busName);
        bus.setVolume(volume = Mathf.Clamp01(volume));
        return volume;
    }

    /// <summary>
    /// Applies the volume as given, without the clamping that SwitchVolume does.
    /// </summary>
    private void SetVolume(string busName, float volume)
    {
        Bus bus = RuntimeManager.GetBus(busName);

        bus.setVolume(volume);
    }

    public void SwitchLighting(int change)
    {
        // Any nonzero change toggles the persisted flag.
        if (change != 0)
            Settings.AdvancedLighting = !Settings.AdvancedLighting;

        if (Settings.AdvancedLighting)
            m_AdvancedLighting.Label.text = "Advanced Lighting";
        else
            m_AdvancedLighting.Label.text = "No Lighting";

        // If there is no main camera or no CameraQualitySettings on it, the update is skipped.
        Camera.main?.GetComponent<CameraQualitySettings>()?.UpdateSetting();
    }

    /// <summary>
    /// Waits m_Wait, then gives the control's Selectable focus in the current EventSystem.
    /// </summary>
    private IEnumerator SwitchSelection(HorizontalControl control)
    {
        yield return m_Wait;
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(control.Selectable.gameObject);
    }

    /// <summary>
    /// Label shows the option's current value, and Selectable is the element that receives focus.
    /// </summary>
    [System.Serializable]
    private struct HorizontalControl
    {
        public Text Label;
        public Selectable Selectable;
    }
    
}
