/*
 * Presenter for the tools panel. It mirrors DrawManager's draw mode and line mode into its own
 * properties and forwards mode changes back to DrawManager. It passes kind enabled and visible
 * queries to KindsPModel and is visible only in Edit view mode.
 */
using Cadence;
using MonsterLove.Collections;
using MonsterLove.Data;
using UnityEngine;

public class ToolsPanelPModel : MonoBehaviour
{
    #region Model
    public PropertyStore<bool> visible = new PropertyStore<bool>(true);
    public PropertyStore<DrawManager.Modes> drawMode = new PropertyStore<DrawManager.Modes>();
    /// <summary>
    /// Starts at Forward until DrawManager's line mode updates it; BottomToolbarView highlights its
    /// line-mode buttons from this.
    /// </summary>
    public PropertyStore<Edge.Types> lineMode = new PropertyStore<Edge.Types>(Edge.Types.Forward);
    #endregion

    #region Private
    public ToolbarPModel parentView;
    public KindsPModel kindsPModel;
    DrawManager drawManager;
    #endregion


    void Awake()
    {        
        Main.GetView<ViewController>().mode.Bind(OnViewModeChanged);
        drawManager = Main.GetManager<DrawManager>();
        // DrawManager's properties are bound into these stores, so the setters below go through
        // DrawManager instead of writing drawMode or lineMode directly.
        drawManager.mode.Bind(drawMode);
        drawManager.lineMode.Bind(lineMode);
    }

    public void SetDrawMode(DrawManager.Modes mode)
    {
        drawManager.SetMode(mode);        
    }

    public void SetLineMode(Edge.Types lineMode)
    {
        drawManager.SetLineMode(lineMode);
    }

    #region KindsPModel
    public PropertyStore<bool> GetKindEnabledProp(Kind kind)
    {
        return kindsPModel.GetKindEnabledProp(kind);
    }

    public PropertyStore<bool> GetKindVisibleProp(Kind kind)
    {
        return kindsPModel.GetKindVisibleProp(kind);
    }

    public void ToggleKindEnabled(Kind kind)
    {
        kindsPModel.ToggleKindEnabled(kind);
    }
    #endregion

    void SetVisible(bool isVisible)
    {              
        visible.Value = isVisible;        
    }

    /// <summary>
    /// Every view mode other than Edit hides the panel.
    /// </summary>
    void OnViewModeChanged(ViewController.Modes mode)
    {
        switch (mode)
        {
            case ViewController.Modes.Edit:
                SetVisible(true);
                break;
            default:
                SetVisible(false);
                break;
        }
    }
}
