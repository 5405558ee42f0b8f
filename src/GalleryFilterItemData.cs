/*
 * Attaches a GalleryFilterOptions value to a drop-down item.
 */
using UnityEngine;

[RequireComponent(typeof(CadenceDropdownItem))]
public class GalleryFilterItemData : MonoBehaviour
{
    public GalleryFilterOptions data;
}
