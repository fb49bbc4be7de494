/*
 * Unity asset, creatable from the editor's Create menu, pairing emission and normal textures.
 */
using UnityEngine;


[CreateAssetMenu()]
public class LightingData : ScriptableObject
{
    public Texture2D EmissionMap;
    public Texture2D NormalMap;

}
