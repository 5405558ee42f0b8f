/*
 * While the pointer is over the button, shows the model's tooltip with the translation of textID.
 * The model comes from the serialized field or, failing that, from a lookup by tooltipID, and is
 * cached once found. Leaving the button or disabling the component hides the tooltip, but only if
 * this trigger marked the pointer as over it.
 */
using I2.Loc;
using MonsterLove.Data;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Hover tooltip of a button: while the pointer is over it, the tooltip model shows the
/// translation of textID.
/// </summary>
public class TooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Localized] public string textID;
    public TooltipPModel tooltip;
    public ResourceIdentifier tooltipID;

    private bool over;

    private TooltipPModel Tooltip
    {
        get
        {
            if (tooltip == null && tooltipID != null)
            {
                tooltip = Main.GetView<TooltipPModel>(tooltipID);
            }
            return tooltip;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Set before the checks, so Hide still runs its own checks later even if nothing was
        // shown.
        over = true;
        var model = Tooltip;
        if (model == null || string.IsNullOrEmpty(textID))
        {
            return;
        }
        // Stored as hardcoded text, so a language change does not replace it with the translation
        // of the model's own textID.
        model.SetHardcodedText(LocalizationManager.GetTermTranslation(textID));
        // A tooltip that was closed has tooltipEnabled false, so it is enabled again before being
        // made visible.
        model.SetTooltipEnabled(true);
        model.SetVisible(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Hide();
    }

    private void OnDisable()
    {
        Hide();
    }

    private void Hide()
    {
        // A trigger the pointer never entered does not hide a tooltip that another trigger is
        // showing.
        if (!over)
        {
            return;
        }
        over = false;
        var model = Tooltip;
        if (model != null)
        {
            model.SetVisible(false);
        }
    }
}
