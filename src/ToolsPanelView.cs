/*
 * Keeps the tools panel's draw-mode and line-mode buttons in step with the tools model. Clicks
 * call SetDrawMode or SetLineMode, and the model's drawMode and lineMode values mark every button
 * whose data matches as selected and clear the rest. A right click on a line-mode button toggles
 * whether that type's kind is enabled. Each line-mode button is also bound to its kind's enabled
 * and visible properties. The button lists are filled once, in Awake.
 */
using UnityEngine;

public class ToolsPanelView : MonoBehaviour
{
    private ToolsPanelPModel viewModel;
    private System.Collections.Generic.List<ToolsDrawModeButton> drawModeBtns =
        new System.Collections.Generic.List<ToolsDrawModeButton>();
    private System.Collections.Generic.List<ToolsLineModeButton> lineModeBtns =
        new System.Collections.Generic.List<ToolsLineModeButton>();

    private void Awake()
    {
        viewModel = Main.GetView<ToolsPanelPModel>();
        
        // Passing true includes buttons on inactive children, so buttons hidden at startup are
        // still wired.
        GetComponentsInChildren(true, drawModeBtns);
        GetComponentsInChildren(true, lineModeBtns);
        
        for (int i = 0; i < drawModeBtns.Count; i++)
        {
            drawModeBtns[i].Triggered += OnDrawModeTriggered;
        }
        for (int i = 0; i < lineModeBtns.Count; i++)
        {
            lineModeBtns[i].Triggered += OnLineModeTriggered;
            lineModeBtns[i].TriggeredRightClick += OnLineModeKindTriggered;
            // Casts the edge type to Kind to pick that kind's property.
            viewModel.GetKindEnabledProp((Kind)lineModeBtns[i].data).Bind(lineModeBtns[i].OnKindEnabledChanged);
            viewModel.GetKindVisibleProp((Kind)lineModeBtns[i].data).Bind(lineModeBtns[i].OnKindVisibleChanged);
        }
        viewModel.visible.Bind(OnVisibleChanged);
        viewModel.drawMode.Bind(OnDrawModeChanged);
        viewModel.lineMode.Bind(OnLineModeChanged);
    }

    protected void OnVisibleChanged(bool isVisible)
    {
        gameObject.SetActive(isVisible);
    }
    
    private void OnDrawModeChanged(DrawManager.Modes newDrawMode)
    {
        for (int i = 0; i < drawModeBtns.Count; i++)
        {
            // Every button is set, not just the new one, so the previous selection is cleared.
            drawModeBtns[i].Selected = drawModeBtns[i].data == newDrawMode;
        }
    }
    private void OnLineModeChanged(Edge.Types newLineMode)
    {
        for (int i = 0; i < lineModeBtns.Count; i++)
        {
            lineModeBtns[i].Selected = lineModeBtns[i].data == newLineMode;
        }
    }

    private void OnDrawModeTriggered(DrawManager.Modes mode)
    {
        viewModel.SetDrawMode(mode);
    }
    private void OnLineModeTriggered(Edge.Types lineMode)
    {
        viewModel.SetLineMode(lineMode);
    }
    private void OnLineModeKindTriggered(Edge.Types lineMode)
    {
        viewModel.ToggleKindEnabled((Kind)lineMode);
    }
    
}
