/*
 * Defines an ability asset that the editor can create, holding its display text, action point
 * cost, type, cast conditions, animation clips and spawn settings. CanCast checks a Character's
 * stamina and, when the asset requires it, its disguise.
 */
using System;
using ElroMex;
using UnityEngine;

[CreateAssetMenu(fileName = "NewAbility")]
public class AbilityData : ScriptableObject
{
    /// <summary>
    /// Flags, so several conditions can be combined; STANDARD is zero, so it adds no requirement.
    /// </summary>
    [Flags]
    public enum Conditions
    {
        STANDARD            = 0,
        NEED_DISGUISE       = 1 << 0,
    }

    public enum AbilityType
    {
        STANDARD,
        VELOCITY,
        HOLD,
        CHARGE,

    };

    public string DisplayName;
    public string Description;
	public int APCost;
	public AbilityType Type;
    public Conditions CastConditions;

    [Tooltip("Turn this on if you are manually entering the SPEND_AP event into the animation.")]
    public bool DontInjectAnimation;
	public AnimationClip Animation;
    public AnimationClip IntroAnimation;
    public AnimationClip OutroAnimation;

    [Tooltip("Game object that this ability will spawn")]
    public GameObject SpawnObject;

    [Tooltip("Spawn this game object on cast instead of waiting for an animation event.")]
    public bool SpawnOnCast;

    [Tooltip("The maximum random distance that this object can be spawned.")]
    public float SpawnDistance;

    [Tooltip("Minimum amount to spawn")]
    public int MinSpawnCount;

    [Tooltip("Maximum amount to spawn")]
    public int MaxSpawnCount;

    /// <summary>
    /// Stamina must be strictly greater than APCost, so with Stamina 3 and APCost 3 the result is
    /// false. With NEED_DISGUISE set, m_Identity must also be non-null.
    /// </summary>
    public bool CanCast(Character character)
    {
        bool canCast = character.Stamina > APCost;

        if (CastConditions.HasFlag(Conditions.NEED_DISGUISE))
            canCast &= character.m_Identity != null;

        return canCast;
    }
}
