/*
 * Colors a menu button's label for hover or keyboard selection. Select and deselect reuse the
 * pointer handlers with null event data, since those handlers never read it.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UnityEngine;

public class MenuBtn : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDeselectHandler, ISelectHandler
{
    public Color textColorOut;
    public Color textColorOver;
    private TextMeshProUGUI text;
    private Button button;

    private void Awake()
    {
        text = GetComponentInChildren<TextMeshProUGUI>();
        button = GetComponent<Button>();
    }

    public void OnEnable()
    {
        // Resets the label to the idle color each time the button is shown, so no hover color
        // lingers from before.
        OnPointerExit(null);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // A non-interactable button keeps whatever label color it already has.
        if (!button.interactable)
        {
            return;
        }

        text.color = textColorOver;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!button.interactable)
        {
            return;
        }

        text.color = textColorOut;
    }

    public void OnSelect(BaseEventData eventData)
    {
        OnPointerEnter(null);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        OnPointerExit(null);
    }
}
