using UnityEngine;

/// <summary>
/// Shows or hides the object to follow the view model's visible value, bound in Start.
/// </summary>
public class InfoTracksView : MonoBehaviour
{
    private InfoTracksPModel viewModel;

    private void Start()
    {
        viewModel = Main.GetView<InfoTracksPModel>();
        viewModel.visible.Bind(OnVisibleChanged);
    }

    private void OnVisibleChanged(bool visible)
    {
        gameObject.SetActive(visible);
    }
}
