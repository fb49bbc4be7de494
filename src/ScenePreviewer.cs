/*
 * Cycles through scene build indices as a background preview, fading a full-screen image to black
 * and back around each load. The object persists across loads, and a newer instance destroys the
 * older one in Awake. An automatic coroutine switches scenes every PreviewTimeInSeconds unless
 * paused or a load is running. SwitchPreviewScene jumps to a chosen scene. The static LoadScene
 * locks out further switching, loads over FadeOver, then destroys the UI objects and this
 * previewer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Unity.Mathematics;
using Random = UnityEngine.Random;

public class ScenePreviewer : MonoBehaviour
{
    public GameObject[] UI;

    public float PreviewTimeInSeconds = 4;
    public float PreviewFadeSpeed = 1;

    public Image FadeUnder, FadeOver;

    public int[] Scenes;
    private int m_CurrentScene;
    private bool m_PreviewBusy;
    private bool m_SwitchLocked = false;

    // reusable objects
    private WaitForSeconds m_SwitchWait;
    private WaitWhile m_PreviewPausedWait;
    private WaitWhile m_PreviewBusyWait;

    public bool PausePreview { get; set; }

    static ScenePreviewer m_Instance;
    static int m_Count;
    private void Awake()
    {
        if (m_Instance != null)
            Destroy(m_Instance.gameObject);
        DontDestroyOnLoad(gameObject);
        // Scenes must not be empty. Range(0, 0) returns 0, and Scenes[0] would then throw.
        m_CurrentScene = Random.Range(0, Scenes.Length);

        // m_Count is static and counts every Awake, so each instance after the first fades
        // FadeUnder in from opaque black.
        if (m_Count++ > 0)
        {
            FadeUnder.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
            StartCoroutine(ElroMex.CutsceneTriggers.CrossfadeImageRoutine(FadeUnder, 1.0f, 0.0f, 5));
        }

        SceneManager.LoadScene(Scenes[m_CurrentScene]);

        // These yield objects are built once and reused on every loop pass.
        m_SwitchWait = new WaitForSeconds(PreviewTimeInSeconds);
        m_PreviewPausedWait = new WaitWhile(()=> PausePreview);
        m_PreviewBusyWait = new WaitWhile(()=> m_PreviewBusy);

        StartCoroutine(SwitchPreviewEnum(true));

        m_Instance = this;
    }

    private void OnDestroy()
    {
        if (m_Instance == this)
            m_Instance = null;
    }

    void SwitchScene()
    {
        if (m_SwitchLocked)
            return;

        // With 3 scenes and index 2, the next index is (2 + 1) % 3 = 0, which wraps back to the
        // start.
        m_CurrentScene = (m_CurrentScene + 1) % Scenes.Length;
        StartCoroutine(_LoadScene(Scenes[m_CurrentScene], false, false, PreviewFadeSpeed));
    }

    Coroutine m_CurrentPreview;
    public void SwitchPreviewScene(int scene)
    {
        // Only the previous manual preview is stopped; the automatic loop started in Awake keeps
        // running.
        if (m_CurrentPreview != null)
            StopCoroutine(m_CurrentPreview);
        m_CurrentPreview = StartCoroutine(SwitchPreviewEnum(false, scene));
    }

    IEnumerator SwitchPreviewEnum(bool automaticPreview, int scene = 0)
    {
        while (true)
        {
            if (automaticPreview)
            {
                yield return m_SwitchWait;
                yield return m_PreviewPausedWait;
            }

            // Waits until any running fade and load finishes, so this path never starts a second
            // _LoadScene on top of one in progress.
            yield return m_PreviewBusyWait;

            if (automaticPreview)
                SwitchScene();
            else if (!m_SwitchLocked)
            {
                StartCoroutine(_LoadScene(scene, false, false, 6));
                yield return m_SwitchWait;
            }

            // While PausePreview is true, a manual preview loops and reloads the same scene every
            // PreviewTimeInSeconds; otherwise it runs once.
            if (!automaticPreview && PausePreview)
                continue;

            if (!automaticPreview)
                break;
        }
    }

    public static void LoadScene(int scene)
    {
        if (m_Instance==null)
        {
            Debug.LogError("Unable to load requested scene as the scene loader is not initialized!");
            return;
        }
        // Set before the fade starts, so SwitchScene and manual previews skip their loads and
        // cannot replace this final scene.
        m_Instance.m_SwitchLocked = true;
        m_Instance.StartCoroutine(m_Instance._LoadScene(scene, true, true, m_Instance.PreviewFadeSpeed));
    }

    IEnumerator _LoadScene(int scene, bool fadeOver=false, bool destroyOnComplete=false, float speed = 1f)
    {
        float time = 0;

        Image Fade = fadeOver ? FadeOver : FadeUnder;
        m_PreviewBusy = true;

        // fade to black
        while (time <= 1)
        {
            // Alpha is time squared: at speed 1, half a second gives 0.25. The loop ends once time
            // passes 1.
            time += Time.deltaTime * speed;
            Fade.color = new Color(0.0f, 0.0f, 0.0f, math.min(1, time * time));
            yield return null;
        }
        Fade.color = new Color(0.0f, 0.0f, 0.0f, 1);
        SceneManager.LoadScene(scene);

        if (destroyOnComplete)
        {
            for (int i = 0; i < UI.Length; i++)
            {
                Destroy(UI[i]);
            }
        }

        // fade from black
        while (time>= 0)
        {
            time -= Time.deltaTime * speed;
            // Time starts just above 1, so alpha = 1.5 × time² begins above 1 and the image stays
            // opaque until time drops below about 0.82. Only after that does it fade to 0.
            Fade.color = new Color(0.0f, 0.0f, 0.0f, math.max(0, math.lerp(0, 1.5f, time * time)));
            yield return null;
        }
        Fade.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        if (destroyOnComplete)
            Destroy(gameObject);
        // Cleared last, so the busy wait lets the next switch proceed only after the fade-in ends.
        m_PreviewBusy = false;
    }
}
