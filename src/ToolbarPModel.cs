/*
 * Presenter for the main toolbar, built on a MonsterLove StateMachine whose states are its panels.
 * Entering Mixer, XY or Editors shows that panel, exiting hides it, and every change is copied
 * into selectedState. Edit mode shows the toolbar with no panel open (Nil); any other view mode
 * hides it and moves to Hidden. Selecting a percussion track turns the filter button off and
 * leaves XY if it was open. While the XY thumb is dragged, DrawManager's interactivity is blocked.
 */
using Cadence;
using I2.Loc;
using System;
using UnityEngine;
using MonsterLove.Data;
using MonsterLove.StateMachine;

public class ToolbarPModel : MonoBehaviour
{    
    /// <summary>
    /// Hidden is -1 and Nil is 0; Mixer, XY, Editors and Levels each name the panel its state
    /// opens.
    /// </summary>
    public enum ToolbarStates { Hidden = -1, Nil, Mixer = 10, XY = 20, Editors = 30, Levels = 40 }

    public event Action<ToolbarStates> SelectionChanged;

    #region Model
    public PropertyStore<bool> visible = new PropertyStore<bool>(false);
    public PropertyStore<bool> songSettingsVisible = new PropertyStore<bool>(false);
    public PropertyStore<ToolbarStates> selectedState = new PropertyStore<ToolbarStates>(ToolbarStates.Hidden);
    public PropertyStore<bool> filterBtnEnabled = new PropertyStore<bool>(true);
    /// <summary>
    /// Cleared on the first XY entry with a CX7 instrument, so the default preset loads only once.
    /// </summary>
    bool xyFirstTime = true;
    #endregion

    #region Private
    ViewController viewController;
    GridPModel gridPModel;
    MixerPModel mixerPModel;
    public XYPanel filterPanel;

    EnsembleManager ensembleManager;
    TrackManager trackManager;
    DrawManager drawManager;

    bool shown;
    StateMachine<ToolbarStates> fsm;
    #endregion

    private void Awake()
    {
        viewController = Main.GetView<ViewController>();

        mixerPModel = GetComponentInChildren<MixerPModel>();
        gridPModel = Main.GetView<GridPModel>();

        // Initialize binds the Enter and Exit methods below by their state-name prefix; it runs in
        // Awake so the machine exists before Start changes state.
        fsm = StateMachine<ToolbarStates>.Initialize(this);
    }

    void Start()
    {
        ensembleManager = Main.GetManager<EnsembleManager>();
        drawManager = Main.GetManager<DrawManager>();
        trackManager = Main.GetManager<TrackManager>();

        // Changed is subscribed before the first ChangeState, so selectedState receives Nil.
        fsm.Changed += OnSelectionChanged;
        fsm.ChangeState(ToolbarStates.Nil);

        viewController.mode.Bind(OnViewModeChanged);
        trackManager.TrackSelected += OnTrackSelected;
    }

    void OnViewModeChanged(ViewController.Modes mode)
    {
        switch (mode)
        {
            case ViewController.Modes.Edit:
                SetVisible(true);
                SetSelection(ToolbarStates.Nil);
                break;
            default:
                SetVisible(false);
                SetSelection(ToolbarStates.Hidden);
                break;
        }
    }

    //Disable XY and Filters if track is percussion
    void OnTrackSelected(Track track)
    {
        // Reads track.IsPercussion, so this needs a non-null track.
        filterBtnEnabled.Value = !track.IsPercussion;

        //If XY was open close it going back to Nil state
        if(filterBtnEnabled.Value == false && fsm.State == ToolbarStates.XY)
        {
            fsm.ChangeState(ToolbarStates.Nil);
        }
    }

    public void SetVisible(bool value)
    {
        visible.Value = value;
    }

    public void Toggle()
    {
        SetVisible(!visible.Value);
    }

    #region State Machine

    #region Nil

    void Nil_Enter()
    {
                
    }

    void Nil_Exit()
    {
    
    }

    #endregion

    #region Mixer

    void Mixer_Enter()
    {
        mixerPModel.SetVisible(true);
    }

    void Mixer_Exit()
    {
        mixerPModel.SetVisible(false);
    }

    #endregion

    #region XY

    void XY_Enter()
    {
        // Only a CX7 instrument gets its filter binding attached to the panel and the one-time
        // preset load.
        EnsembleManager.ModuleTypes moduleType = ensembleManager.SelectedInstrument.ModuleType;

        if (moduleType == EnsembleManager.ModuleTypes.CX7)
        {
            CX7Map cx7Map = (CX7Map)ensembleManager.SelectedInstrument.Mapping;
            filterPanel.Bind(cx7Map.filterBinding);            
        }
        filterPanel.Show();

        // Drag handlers are added on every entry and removed in XY_Exit, so each visit holds one
        // subscription.
        filterPanel.Thumb.DragStarted += XY_DragStarted;
        filterPanel.Thumb.DragStopped += XY_DragStopped;

        // Looks a preset up by its display name; if none matches, Find returns null and nothing
        // is loaded.
        if (xyFirstTime && moduleType == EnsembleManager.ModuleTypes.CX7)
        {
            xyFirstTime = false;
            var preset = ensembleManager.FindBank(EnsembleManager.ModuleTypes.CX7).presets.Find((p) => p.name == "Gentle Giant");
            if (preset != null)
                ensembleManager.LoadPreset(preset);
        }
    }

    void XY_DragStarted()
    {
        // Passing this as the key lets XY_DragStopped remove the same blocker.
        drawManager.AddInteractivityBlocker(this);
    }

    void XY_DragStopped()
    {
        drawManager.RemoveInteractivityBlocker(this);
    }

    void XY_Exit()
    {
        filterPanel.Hide();
        filterPanel.Thumb.DragStarted -= XY_DragStarted;
        filterPanel.Thumb.DragStopped -= XY_DragStopped;

        // Removes the blocker even when the panel closes during a drag.
        XY_DragStopped();
    }

    #endregion

    #region Editors

    void Editors_Enter()
    {
        gridPModel.SetVisible(true);       
    }

    void Editors_Exit()
    {
        gridPModel.SetVisible(false);        
    }

    #endregion

    #region Levels

    void Levels_Enter()
    {

    }

    void Levels_Exit()
    {
    }

    #endregion

    /// <summary>
    /// ChangeState runs the old state's Exit and the new state's Enter, then Changed updates
    /// selectedState.
    /// </summary>
    public void SetSelection(ToolbarStates state)
    {
        fsm.ChangeState(state);
    }

    void OnSelectionChanged(ToolbarStates state)
    {
        selectedState.Value = state;
    }

    /// <summary>
    /// Hides the toolbar and returns to Nil, which closes any open panel through its Exit method.
    /// </summary>
    public void Reset()
    {
        SetVisible(false);
        fsm.ChangeState(ToolbarStates.Nil);        
    }

    public void SetSongSettingsVisible(bool isVisible)
    {
        songSettingsVisible.Value = isVisible;
    }

    /// <summary>
    /// Selects the channel first, then opens the Mixer state.
    /// </summary>
    public void ShowMixerWithChannel(int channelId)
    {
        mixerPModel.SetSelectedChannel(channelId);
        SetSelection(ToolbarStates.Mixer);
    }

    #endregion
}
