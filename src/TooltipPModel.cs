using I2.Loc;
using MonsterLove.Data;
using UnityEngine;

/// <summary>
/// Model of one tooltip. Its text is the translation of textID (followed through language
/// changes) unless a caller sets a ready-made text. It shows while both visible and tooltipEnabled
/// are true; closing it clears tooltipEnabled.
/// </summary>
public class TooltipPModel : MonoBehaviour
{
    [Localized] public string textID;

    public PropertyStore<bool> visible = new PropertyStore<bool>(false);
    public PropertyStore<bool> tooltipEnabled = new PropertyStore<bool>(true);
    public PropertyStore<bool> closeEnabled = new PropertyStore<bool>(true);
    public PropertyStore<string> text = new PropertyStore<string>(string.Empty);

    private bool hardcoded;
    private bool listening;

    private void Awake()
    {
        RefreshText();
        Listen(true);
    }

    private void OnDestroy()
    {
        Listen(false);
    }

    private void Listen(bool listen)
    {
        if (listen == listening)
        {
            return;
        }
        listening = listen;
        if (listen)
        {
            LocalizationManager.OnLocalizeEvent += RefreshText;
        }
        else
        {
            LocalizationManager.OnLocalizeEvent -= RefreshText;
        }
    }

    private void RefreshText()
    {
        if (hardcoded || string.IsNullOrEmpty(textID))
        {
            return;
        }
        text.Value = LocalizationManager.GetTermTranslation(textID);
    }

    /// <summary>
    /// Shows this text as it is; language changes no longer replace it.
    /// </summary>
    public void SetHardcodedText(string newText)
    {
        hardcoded = true;
        text.Value = newText;
    }

    public void SetVisible(bool isVisible)
    {
        visible.Value = isVisible;
    }

    public void SetTooltipEnabled(bool isEnabled)
    {
        tooltipEnabled.Value = isEnabled;
    }
}
