/*
 * Plays FMOD Studio events at this object's position. The events can come from animation events,
 * from an FMODAudioEvent asset, or from its raw data. Each overload unwraps one layer and passes
 * it on, ending in ExecFMODAudioEvent, which creates, configures, starts and releases an instance.
 */
using System;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

namespace ElroMex
{
    public class AudioEventEmitter : MonoBehaviour
    {
        /// <summary>
        /// An object parameter that is not an FMODAudioEvent becomes null, and the next overload
        /// ignores it.
        /// </summary>
        public void EVENT_PLAY_AUDIO(AnimationEvent eventParams) => EVENT_PLAY_AUDIO(eventParams.objectReferenceParameter as FMODAudioEvent);
        public void EVENT_PLAY_AUDIO(FMODAudioEvent audioData) 
        {
            if (audioData != null) EVENT_PLAY_AUDIO(audioData.fmodParameters);
        }

        public void EVENT_PLAY_AUDIO(FMODAudioEvent.Data data) 
        {
            if (!string.IsNullOrWhiteSpace(data.eventName))
                ExecFMODAudioEvent
                (
                    RuntimeManager.PathToGUID(data.eventName), 
                    data.attached, 
                    data.dynamicParameters, 
                    data.staticParameters
                );
        }

        public virtual void ExecFMODAudioEvent(Guid guid, bool attach, string[] dynamicParams = null, ParamRef[] staticParams = null)
        {
            EventInstance instance = RuntimeManager.CreateInstance(guid);
            if (staticParams != null) 
            {
                for (int i = 0; i < staticParams.Length; i++)
                    instance.setParameterByName(staticParams[i].Name, staticParams[i].Value);
            }

            instance.set3DAttributes(transform.position.To3DAttributes());
            instance.start();
            // Releasing right after start lets FMOD free the instance once playback ends.
            instance.release();
        }
    }
}
