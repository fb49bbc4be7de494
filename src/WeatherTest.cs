/*
 * Plays one FMOD Studio event, chosen in the inspector, for this object's lifetime. Start creates
 * and starts the instance, Update lets R and W set its Rain and Wind parameters to 1 and X set
 * both back to 0, and OnDestroy stops it with fade-out and releases it.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class WeatherTest : MonoBehaviour {

    [EventRef]
    public string Weather = "";

    private EventInstance PlayWeather;

    private void Start() {
        PlayWeather = RuntimeManager.CreateInstance(Weather);
        PlayWeather.start();
    }

    private void Update() {

        //Settings for the weather.
        if (Input.GetKeyDown(KeyCode.R)) { PlayWeather.setParameterByName("Rain", 1); }

        if (Input.GetKeyDown(KeyCode.W)) { PlayWeather.setParameterByName("Wind", 1); }

        if (Input.GetKeyDown(KeyCode.X)) {
            PlayWeather.setParameterByName("Wind", 0);
            PlayWeather.setParameterByName("Rain", 0);
        }
    }

    private void OnDestroy() {
        PlayWeather.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        PlayWeather.release();
    }
}
