/*
 * PlaySound_1 logs a line, then fires the AlarmBell FMOD event once at this object's current
 * position.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

public class AnimationEventSound : MonoBehaviour
{
    [EventRef] public string AlarmBell = "event:/Objects/Bell_Ring";

    public void PlaySound_1()
    {
        print("animation should play sound NOW!");
        RuntimeManager.PlayOneShot(AlarmBell, transform.position);
    }
}
