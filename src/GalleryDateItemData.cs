/*
 * Attaches a GalleryDateOptions value to a drop-down item.
 */
using UnityEngine;

[RequireComponent(typeof(CadenceDropdownItem))]
public class GalleryDateItemData : MonoBehaviour
{
    public GalleryDateOptions data;
}
