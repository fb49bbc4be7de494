/*
 * ScriptableObject asset pairing an array of audio clips with one HitboxManager audio state.
 */
using UnityEngine;

namespace ElroMex
{
    public class AudioData : ScriptableObject
    {
        public AudioClip[] audioClips;
        public HitboxManager.AudioState audioState;
    }
}
