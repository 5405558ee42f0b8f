/*
 * Presenter for the tone toolbar. It waits for the first added track, marks itself ready, shows
 * itself and then follows the view mode: it hides in Play and shows in other modes. While visible
 * it listens to DrawManager's actor, node and tile modes and folds them into the selected property
 * as one type-plus-index item. It also tracks the selected track for the preset label. Kind
 * enabled and visible state is forwarded to KindsPModel, and draw-type choices go to DrawManager.
 */
using Cadence;
using MonsterLove.Collections;
using MonsterLove.Data;
using UnityEngine;

public class TonePModel : MonoBehaviour
{
    public PropertyStore<bool> visible = new PropertyStore<bool>(true);
    public PropertyStore<bool> isExpanded = new PropertyStore<bool>(false);
    public KindsPModel kindsPModel;

    #region Drag dorp modes
    public PropertyStore<Node.Types> nodeMode = new PropertyStore<Node.Types>(Node.Types.Relay);
    public PropertyStore<Tile.Types> tileMode = new PropertyStore<Tile.Types>(Tile.Types.Sync);
    /// <summary>
    /// Current node or tile chosen for drawing, rebuilt by RefreshActorSelected; BottomToolbarView
    /// binds to it to highlight its buttons.
    /// </summary>
    public PropertyStore<ActorSelectedItem> selected = new PropertyStore<ActorSelectedItem>();
    #endregion
    TrackManager trackManager;
    NodeManager nodeManager;
    EdgeManager edgeManager;
    DrawManager drawManager;
    AudioManager audioManager;
    ViewController viewController;
    TempoPModel tempoModel;
    PresetSelectPModel presetLabel;

    /// <summary>
    /// Set by the first added track; after that, leaving Play shows the toolbar again.
    /// </summary>
    bool ready;
    Track currentTrack;

    private void Awake()
    {
        // TempoPModel and PresetSelectPModel are found among this object's children; the other
        // collaborators come from Main.
        tempoModel = GetComponentInChildren<TempoPModel>();
        presetLabel = GetComponentInChildren<PresetSelectPModel>();
        trackManager = Main.GetManager<TrackManager>();
        nodeManager = Main.GetManager<NodeManager>();
        edgeManager = Main.GetManager<EdgeManager>();
        drawManager = Main.GetManager<DrawManager>();
        viewController = Main.GetView<ViewController>();
    }

    void Start()
    {
        trackManager.TrackAdded += StartOnTrackAdded;
    }

    /// <summary>
    /// Unsubscribes itself so only the first added track runs this; the view mode is bound only
    /// from here, so mode changes before then are ignored.
    /// </summary>
    void StartOnTrackAdded(Track track)
    {
        trackManager.TrackAdded -= StartOnTrackAdded;
		ready = true;
		SetVisible(true);
		viewController.mode.Bind(OnViewModeChanged);
	}

	void OnViewModeChanged(ViewController.Modes mode)
	{
        if (mode == ViewController.Modes.Play)
		{
            SetVisible(false);
        }
		else
		{
            if (ready)
			{
                SetVisible(true);
            }
        }
    }

    void OnHasAnyKindChanged(bool hasAnyKinds)
    {
        if (viewController.mode.Value == ViewController.Modes.Edit)
        {
            if (ready)
            {
                SetVisible(true);
            }
        }
        else
        {
            SetVisible(hasAnyKinds);
        }
    }

    /// <summary>
    /// Showing subscribes to track selection and draw-mode changes; hiding unsubscribes them.
    /// </summary>
    public void SetVisible(bool visible)
    {
        this.visible.Value = visible;
        tempoModel.SetVisible(visible);

        if (visible)
        {
            trackManager.TrackSelected += Track_Selected;
            drawManager.actorMode.Bind(OnActorModeChanged);
            drawManager.nodeMode.Bind(OnNodeModeChanged);
            drawManager.tileMode.Bind(OnTileModeChanged);

            // Runs Track_Selected with the current selection right away, so the preset label
            // matches it as soon as the toolbar shows.
            Track_Selected(trackManager.GetSelectedTrack());
        }
        else
        {
            trackManager.TrackSelected -= Track_Selected;
            drawManager.actorMode.Unbind(OnActorModeChanged);
            drawManager.nodeMode.Unbind(OnNodeModeChanged);
            drawManager.tileMode.Unbind(OnTileModeChanged);
        }
    }

    /// <summary>
    /// Detaches from the previous track's Destroyed event before switching, so only the current
    /// track can clear currentTrack. A null track is still passed to presetLabel, but no event is
    /// subscribed.
    /// </summary>
    private void Track_Selected(Track track)
    {
        if (currentTrack != null)
        {
            Track_Destroyed();
        }

        currentTrack = track;

        presetLabel.SetTrack(track);

        if (currentTrack != null)
        {
            track.Destroyed += Track_Destroyed;
        }
    }

    /// <summary>
    /// Runs on the track's own Destroyed event and also when another track is selected.
    /// </summary>
    private void Track_Destroyed()
    {
        currentTrack.Destroyed -= Track_Destroyed;
        currentTrack = null;
    }

    /// <summary>
    /// Any change to the actor, node or tile mode rebuilds the selected item.
    /// </summary>
    private void OnActorModeChanged(ActorTypes actorType)
    {
        RefreshActorSelected();
    }

    private void OnNodeModeChanged(Node.Types nodeType)
    {
        RefreshActorSelected();
    }

    private void OnTileModeChanged(Tile.Types tileType)
    {
        RefreshActorSelected();
    }

    #region Public
    public void SetNodeType(Node.Types nodeType)
    {
        drawManager.SetNodeMode(nodeType);
    }

    public void SetTileType(Tile.Types tileType)
    {
        drawManager.SetTileMode(tileType);
    }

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

    /// <summary>
    /// BottomToolbarView resizes through its binding to isExpanded.
    /// </summary>
    public void ToggleExpanded()
    {
        isExpanded.Value = !isExpanded.Value;
    }
    #endregion

    #region Private
    /// <summary>
    /// Builds the selected item from DrawManager's actor mode and the matching node or tile enum
    /// value. For example, actor mode Tile with tile mode Sync gives type Tile and index
    /// (int)Tile.Types.Sync. Any other actor type logs an error and keeps index -1.
    /// </summary>
    void RefreshActorSelected()
    {
        var actorType = drawManager.actorMode.Value;
        int tileIndex = -1;

        switch (actorType)
        {
            case ActorTypes.Node:
                tileIndex = (int)drawManager.nodeMode.Value;
                break;
            case ActorTypes.Tile:
                tileIndex = (int)drawManager.tileMode.Value;
                break;
            default:
                Debug.LogError("TonePModel - No handler implemented for " + actorType.ToString());
                break;
        }

        ActorSelectedItem value = default(ActorSelectedItem);
		value.type = actorType;
        value.index = tileIndex;
        this.selected.Value = value;

        Debug.LogFormat("Selected set to {0} index is {1} and frame count is {2}", value.type, value.index, Time.frameCount);
    }
    #endregion

    public enum Mode
    {
        Basic,
        Node,
        Tiles
    }
}
