/*
 * Asset that describes a disguise: its loadouts, morph clip, palette and team. RunAnimation is a
 * property, so it is not serialized, and Awake sizes it to match Loadout.
 */
using UnityEngine;

namespace ElroMex
{
    [CreateAssetMenu(fileName = "NewDisguiseConfig", menuName = "Disguise Configuration")]
    public class DisguiseConfigData : ScriptableObject
    {
        public LoadoutData[] Loadout;
        public AnimationClip[] RunAnimation
        {
            get;
            set;
        }

        public AnimationClip MorphAnimation;

        public SpritePalette Palette;
        public TEAM Team;

        /// <summary>
        /// When Loadout is null, RunAnimation keeps its previous value.
        /// </summary>
        public void Awake()
        {
            if (Loadout != null)
                RunAnimation = new AnimationClip[Loadout.Length];
        }
    }
}
