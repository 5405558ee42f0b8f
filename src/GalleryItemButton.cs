/*
 * Shows the play icon while the pointer is over this item.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GalleryItemButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public Image playIcon;
	private void Awake()
	{
		playIcon.gameObject.SetActive(false);
	}

	private void OnDisable()
	{
		// Hides the icon on disable so the item never comes back with it showing. OnPointerExit
		// never reads the null event.
		OnPointerExit(null);
	}

    public void OnPointerEnter(PointerEventData eventData)
    {
        playIcon.gameObject.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        playIcon.gameObject.SetActive(false);
    }
}
