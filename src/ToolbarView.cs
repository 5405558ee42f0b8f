/*
 * Activates or deactivates its GameObject to follow the toolbar model's visible property, which is
 * bound in Start.
 */
using UnityEngine;

public class ToolbarView : MonoBehaviour
{
    private ToolbarPModel viewModel;

    private void Awake()
    {
        viewModel = Main.GetView<ToolbarPModel>();
    }

    private void Start()
    {
        viewModel.visible.Bind(OnVisibleChanged);
    }

    public void OnVisibleChanged(bool visible)
    {
        gameObject.SetActive(visible);
    }
}
