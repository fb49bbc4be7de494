/*
 * Exposes the CharacterData entity component as an attachable GameObject component.
 */
using ElroMex;
using Unity.Entities;
using UnityEngine;

public class CharacterInfoComponent : ComponentDataWrapper<CharacterData> { }
