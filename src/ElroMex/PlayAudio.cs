/*
 * Plays the clips at this object's position each time it is enabled: all of them for ALL, one
 * chosen at random for ANY, and none for any other state.
 */
using UnityEngine;
using Unity.Entities;
using ElroMex;
using GMGD;
using Object = UnityEngine.Object;
using FMODUnity;

namespace ElroMex
{
    public class PlayAudio : MonoBehaviour
    {
        
        public AudioClip[] clips;
        public HitboxManager.AudioState type;
        void OnEnable()
        {

            if (clips != null && clips.Length != 0)
            {
                Vector3 pos = transform.position;
                if (type == HitboxManager.AudioState.ALL)
                {
                    for (int i = 0; i < clips.Length; ++i)
                        AudioManager.PlayAudio(clips[i], pos);
                } else if (type == HitboxManager.AudioState.ANY)
                {
                    // Integer Random.Range excludes the upper bound, so with 3 clips the index is
                    // 0, 1 or 2.
                    AudioManager.PlayAudio(clips[Random.Range(0, clips.Length)], pos);
                }
                
            }
        }

    }
}
