/*
 * Wraps a reference to one event of an animation clip, by index, in a ScriptableObject; Edit
 * creates a named instance hidden from the hierarchy.
 */
using UnityEngine;

namespace ElroMex {
    public class AnimationEventObject : ScriptableObject {
        public AnimationClip clip;
        public int eventIndex;

        public static AnimationEventObject Edit(AnimationClip clip, int eventIndex) {
            var asset = CreateInstance<AnimationEventObject>();

            asset.hideFlags = HideFlags.HideInHierarchy;
            asset.clip = clip;
            asset.eventIndex = eventIndex;

            asset.name = "Animation Event";
            return asset;
        }
    }

}
