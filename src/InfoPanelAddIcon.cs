/*
 * Gives an add icon hover feedback: on entering it shows the inner icon and swaps in overSprite,
 * and on leaving or enabling it hides the icon and clears the override. SetColor tints the image,
 * and Triggered is the click event.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class InfoPanelAddIcon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image icon;
    public Sprite overSprite;
    
    private Button button;
    private Image image;
    
    public event Action Triggered;

    private void OnEnable()
    {
        icon.gameObject.SetActive(false);
        image.overrideSprite = null;
    }

    public void SetColor(Color color)
    {
        // Runs Awake first while image is still null, as when another component's Awake calls
        // SetColor before this one has run.
        if (image == null) Awake();
        image.color = color;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        icon.gameObject.SetActive(true);
        image.overrideSprite = overSprite;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        icon.gameObject.SetActive(false);
        image.overrideSprite = null;
    }
}
