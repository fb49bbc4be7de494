/*
 * Starts an FMOD Studio event instance when the component starts, lets keys 1 to 4 set its
 * MusicPower parameter to 0, 0.3, 0.6 or 0.9, and stops and frees it when the object is destroyed.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

public class ArenaMusicTest : MonoBehaviour
{
    [EventRef]
    public string Music = "";
    EventInstance PlayMusic;//create instance


    // Start is called before the first frame update
    void Start()
    {
        PlayMusic = FMODUnity.RuntimeManager.CreateInstance(Music);
        PlayMusic.start();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            PlayMusic.setParameterByName("MusicPower", 0);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            PlayMusic.setParameterByName("MusicPower", 0.3f);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            PlayMusic.setParameterByName("MusicPower", 0.6f);
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            PlayMusic.setParameterByName("MusicPower", 0.9f);
        }
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
        }
    }

    void OnDestroy()
    {
        PlayMusic.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        // Stop with fade-out comes first; release then frees the instance once it has stopped.
        PlayMusic.release();
    }
}
