/*
 * Activates or deactivates the loading dialog with GalleryLoadingDialogPModel.visible. The model
 * is fetched in Awake and the subscription is made in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class GalleryLoadingDialogView : MonoBehaviour
{
    private GalleryLoadingDialogPModel viewModel;
    
    private void Awake()
    {
        viewModel = Main.GetView<GalleryLoadingDialogPModel>();
    }

    void Start()
    {
        viewModel.visible.Bind(OnVisibleChanged);
    }

    private void OnVisibleChanged(bool isVisible)
    {
        gameObject.SetActive(isVisible);
    }
}
