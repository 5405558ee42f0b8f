using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The other half of InfoPanelAddIcon: fetches the Button and Image of its object (also when
/// SetColor calls it before Unity does) and raises Triggered on click.
/// </summary>
public partial class InfoPanelAddIcon
{
    private void Awake()
    {
        if (image != null)
        {
            return;
        }
        image = GetComponent<Image>();
        button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(OnButtonClicked);
        }
    }

    private void OnButtonClicked()
    {
        Triggered?.Invoke();
    }
}
