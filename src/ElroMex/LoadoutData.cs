/*
 * Asset created from the Create menu with the default name NewLoadout, holding a loadout's
 * animator override, alternate run clip, projectiles, body and capsule sizing, combo length,
 * falling gravity multiplier and block and dodge flags.
 */
using UnityEngine;

namespace ElroMex
{
    [CreateAssetMenu(fileName = "NewLoadout")]
    public class LoadoutData : ScriptableObject
    {
        public AnimatorOverrideController AnimatorOverride;
        public AnimationClip AltRunAnimation;
        public Projectile[] Projectiles;
        public Vector2 BodySize;
        public Vector2 CapsuleOffset;
        public int BasicComboLength;
        public float CombatSize;
        public float FallingGravityMultiplier;
        public bool CanBlock;
        public bool CanDodge;
    }
}
