using UnityEngine;

/// <summary>
/// Shows or hides the panel to follow the view model's visible value.
/// </summary>
public class InfoPanelView : MonoBehaviour
{
    private InfoPanelPModel infoPanelPModel;

    private void Awake()
    {
        infoPanelPModel = Main.GetView<InfoPanelPModel>();
        infoPanelPModel.visible.Bind(OnVisibleChanged);
    }

    private void OnEnable()
    {
        // Applies the current value again on enable, so the panel turns itself off again if it is
        // enabled while the model says hidden.
        OnVisibleChanged(infoPanelPModel.visible.Value);
    }

    private void OnVisibleChanged(bool isVisible)
    {
        gameObject.SetActive(isVisible);
    }
}
