/*
 * Asset holding one track's tile, meta and AND materials and its tile colour.
 */
using UnityEngine;

public class TrackDefinition : ScriptableObject
{
    public Material tileMaterial;
    public Material metaMaterial;
    public Material andMaterial;

    public Color tileColor;
}
