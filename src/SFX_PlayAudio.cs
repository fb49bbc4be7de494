using FMODUnity;
using UnityEngine;

public class SFX_PlayAudio : MonoBehaviour
{
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    [EventRef] public string WaveFinished = "";
    
    /// <summary>
    /// Plays at the object's position at the moment of the call.
    /// </summary>
    public void PlayWaveFinishedSound ()
    {
        RuntimeManager.PlayOneShot(WaveFinished, transform.position);
    }
}
