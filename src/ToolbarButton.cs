/*
 * Wraps a SelectableButton on the same object, exposing its Selected state. Its click is raised
 * again as Triggered, with this ToolbarButton as the sender.
 */
using UnityEngine;

public class ToolbarButton : MonoBehaviour
{
    public bool Selected
    {
        get => button.Selected;
        set => button.Selected = value;
    }
    public ToolbarPModel.ToolbarStates state;
    public event System.Action<ToolbarButton> Triggered;

    private SelectableButton button;
    private void Awake()
    {
        button = GetComponent<SelectableButton>();
        button.Triggered += OnTriggered;
    }

    private void OnTriggered(SelectableButton selectableButton)
    {
        Triggered.Dispatch(this);
    }
}
