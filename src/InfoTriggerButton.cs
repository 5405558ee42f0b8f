using Views.Common;

/// <summary>
/// Info panel button with a string value that can also show an enabled state through an optional
/// ButtonSelectable; SetEnabled does nothing when there is none.
/// </summary>
public class InfoTriggerButton : InfoPanelButton<string>
{
    private ButtonSelectable buttonSelectable;

    private void Awake()
    {
        base.Awake();

        buttonSelectable = GetComponent<ButtonSelectable>();
    }

    public void SetEnabled(bool isEnabled)
    {
        if (buttonSelectable != null)
        {
            buttonSelectable.SetSelected(isEnabled);
        }
    }
}
