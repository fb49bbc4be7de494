/*
 * Lazily created singleton pause menu that freezes game time while its GameObject is active. The
 * static Toggle, Pause and Unpause methods record listeners and then change the active state.
 * Unity's OnEnable and OnDisable do the real work: they invoke the listeners, set Time.timeScale
 * to 0 or 1, swap control objects and select the default option. Pause can hide the canvas to
 * freeze the game without showing the menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ElroMex
{
    public class PauseMenu : MonoBehaviour
    {
        private static PauseMenu m_Instance;

        [SerializeField] private Canvas m_Canvas;
        [SerializeField] private Selectable m_DefaultOption;

        [SerializeField] private GameObject[] m_EnableControls;
        [SerializeField] private GameObject[] m_DisableControls;

        private UnityEngine.EventSystems.EventSystem m_EventSystem;

        private System.Action m_PauseListeners;
        private System.Action m_UnpauseListeners;

        /// <summary>
        /// Reading this creates the menu if none exists yet.
        /// </summary>
        public static bool IsOpen => instance.gameObject.activeInHierarchy;

        public static void Toggle(System.Action pauseListener = null, System.Action unpauseListener = null) 
        {
            instance.RecordListeners(pauseListener, unpauseListener);
            instance.gameObject.SetActive(!instance.gameObject.activeInHierarchy);
            // Toggle always shows the canvas, undoing a hidden Pause.
            instance.m_Canvas.enabled = true;
        }

        public static void Pause(System.Action pauseListener = null, System.Action unpauseListener = null, bool showMenu = true)
        {
            instance.RecordListeners(pauseListener, unpauseListener);
            instance.gameObject.SetActive(true);
            instance.m_Canvas.enabled = showMenu;
        }

        public static void Unpause(System.Action pauseListener = null, System.Action unpauseListener = null)
        {
            instance.RecordListeners(pauseListener, unpauseListener);
            // SetActive(false) on an inactive object does not raise OnDisable, so OnDisable is
            // called directly to still run unpause listeners and restore the time scale.
            if (instance.gameObject.activeInHierarchy) instance.gameObject.SetActive(false);
            else instance.OnDisable();
        }

        private static PauseMenu instance { 
            get 
            {
                if (m_Instance == null) 
                    m_Instance = Instantiate(Resources.Load<PauseMenu>("UI/PauseMenu"));

                return m_Instance;
            } 
        }

        private void OnAwake()
        {
            if (m_Instance == null) 
            {
                m_Instance = this;
            }
        }

        private void OnEnable() 
        {
            m_PauseListeners?.Invoke();

            Time.timeScale = 0.0f;

            for (int i = 0; i < m_EnableControls.Length; i++)
                m_EnableControls[i].SetActive(true);

            for (int i = 0; i < m_DisableControls.Length; i++)
                m_DisableControls[i].SetActive(false);

            // The event system is cached on the first open, so a current EventSystem must exist
            // then or the next line fails.
            if (m_EventSystem == null)
                m_EventSystem = UnityEngine.EventSystems.EventSystem.current;

            m_EventSystem.SetSelectedGameObject(m_DefaultOption.gameObject);
            m_DefaultOption.Select();
            m_DefaultOption.OnSelect(null);
        }

        private void OnDisable()
        {
            m_UnpauseListeners?.Invoke();

            Time.timeScale = 1.0f;
        }

        private void OnDestroy()
        {
            if (m_Instance == this) 
                m_Instance = null;
        }

        /// <summary>
        /// Removing before adding keeps each delegate registered once, however often it is passed;
        /// registered listeners stay for the instance's lifetime.
        /// </summary>
        private void RecordListeners(System.Action pauseListener, System.Action unpauseListener)
        {
            if (pauseListener != null)
            {
                m_PauseListeners -= pauseListener;
                m_PauseListeners += pauseListener;
            }

            if (unpauseListener != null) 
            {
                m_UnpauseListeners -= unpauseListener;
                m_UnpauseListeners += unpauseListener;
            }
        }

        /// <summary>
        /// Deactivating raises OnDisable, which runs the unpause listeners and restores time.
        /// </summary>
        public void Continue()
        {
            gameObject.SetActive(false);
        }

        public void ReturnToTitle() 
        {
            // Reports a level-quit analytics event for the active scene, then loads build index 0.
            UnityEngine.Analytics.AnalyticsEvent.LevelQuit(SceneManager.GetActiveScene().name);
            SceneManager.LoadScene(0);
        }

        public void Exit()
        {
            MainMenu.ExitGame();
        }
    }
}
