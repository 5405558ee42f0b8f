/*
 * Shows this item's Image only while the pointer is over it; from Awake the image stays hidden
 * until the first pointer enter.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SettingsMenuItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    Image image;

    private void Awake()
    {
        image = GetComponent<Image>();
        image.enabled = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        image.enabled = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        image.enabled = false;
    }
}
