/*
 * Holds normal, selected and high-resolution variants of a module icon.
 */
using UnityEngine;

[System.Serializable]
public class ModuleIconSet
{
    public Sprite icon;
    public Sprite iconSelected;
    public Sprite iconHD;
    public Sprite iconHDSelected;
}
