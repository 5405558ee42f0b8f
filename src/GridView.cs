using System.Collections.Generic;
using MonsterLove.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main grid panel. It wires the track buttons, the piano (expert mode) toggle and the close
/// button, and parents each grid element's view into the scroll container. Start binds to the grid
/// view model. A change in the element list only sets a dirty flag, and Update then relays the
/// views once. Each frame Update also writes the scroll area's height into the static
/// GridNodeViewBase.gridCanvasHeight.
/// </summary>
public class GridView : MonoBehaviour
{
    public GameObject gridBtnPrefab;
    public RectTransform scrollParent;
    public RectTransform scrollContainer;
    public SimpleSelectableBtn pianoBtn;
    public Image chrome;
    public ButtonTrigger closeBtn;
    [Range(0f, 1f)]
    public float gridAlpha;

    private GridPModel viewModel;
    private ToolbarPModel toolbarPModel;
    private List<GridTrackBtn> trackBtns = new List<GridTrackBtn>(4);
    private List<GridElementView> gridNodes; 
    private ScrollRect scrollRect;
    private bool dirty;

    private void Awake()
    {
        gridNodes = new List<GridElementView>();
        scrollRect = scrollParent.GetComponent<ScrollRect>();

        // The true flag includes inactive children, so hidden track buttons are wired too.
        GetComponentsInChildren(true, trackBtns);
        for (int i = 0; i < trackBtns.Count; i++)
        {
            GridTrackBtn b = trackBtns[i];
            b.Triggered += OnTrackBtnTriggered;
            b.AddTrackTriggered += OnTrackBtnAddTriggered;
        } 
    
        // Pre-creates 400 instances of gridBtnPrefab so later spawns can reuse pooled objects.
        PoolManager.WarmPool(gridBtnPrefab, 400);
    }

    private void Start()
    {
        viewModel = Main.GetView<GridPModel>();
        toolbarPModel = Main.GetView<ToolbarPModel>();

        pianoBtn.Triggered += OnPainoTriggered;
        closeBtn.Triggered += OnCloseTriggered;

        viewModel.visible.Bind(OnVisibleChanged);
        viewModel.gridElements.Bind(OnGridNodesChanged);
        viewModel.expertMode.Bind(OnExpertModeChanged);
        viewModel.chromeColor.Bind(OnChromeColorChanged);
        viewModel.trackId.Bind(OnTrackIdChanged);
    }

    private void Update()
    {
        // Written every frame, before any relayout: a scroll parent 500 high gives 470.
        GridNodeViewBase.gridCanvasHeight = scrollParent.sizeDelta.y - 30;
        if (dirty)
        {
            LayoutGridNodes();
            dirty = false;
        }
    }

    private void OnVisibleChanged(bool isVisible)
    {
        gameObject.SetActive(isVisible);
    }

    private void OnExpertModeChanged(bool isExpertMode)
    {
        pianoBtn.Selected = isExpertMode;
    }

    private void OnGridNodesChanged(PropertyList<GridElementPModel> nodeModels)
    {
        SetDirty();
    }

    private void OnChromeColorChanged(Color color)
    {
        chrome.color = color;
    }

    private void OnTrackIdChanged(int trackId)
    {
        for (int i = 0; i < trackBtns.Count; i++)
        {
            GridTrackBtn trackBtn = trackBtns[i];
            trackBtn.SetSelected(trackBtn.trackId == trackId);
            // Whether a track exists is read here, so it is refreshed each time the track id
            // changes.
            trackBtn.SetTrackExists(viewModel.TrackExists(trackBtn.trackId));
        }
    }

    private void LayoutGridNodes()
    {
        // Clear previous
        for (int i = 0; i < gridNodes.Count; i++)
        {
            // Earlier views are only detached from the hierarchy, not destroyed or pooled.
            gridNodes[i].GetComponent<RectTransform>().SetParent(null, false);
        }
        gridNodes.Clear();
        
        // Spawn new items
        PropertyList<GridElementPModel> nodeModels = viewModel.gridElements.Value;
        
        for (int i = 0; i < nodeModels.Count; i++)
        {
            // Each view is taken from its element model's own object, and passing false keeps its
            // local layout under the container.
            GridElementView node = nodeModels[i].GetComponent<GridElementView>();
            node.GetComponent<RectTransform>().SetParent(scrollContainer, false);
            gridNodes.Add(node);
        }
    }

    private void SetDirty()
    {
        dirty = true;
    }

    private void OnTrackBtnTriggered(int trackId)
    {
        viewModel.SetTrack(trackId);
    }

    private void OnTrackBtnAddTriggered(int trackId)
    {
        viewModel.ShowMixerPanel(trackId);
    }

    private void OnPainoTriggered()
    {
        viewModel.ToggleExpertMode();
    }

    private void OnCloseTriggered()
    {
        // Closing goes through the toolbar model by setting its selection to Nil.
        toolbarPModel.SetSelection(ToolbarPModel.ToolbarStates.Nil);
    }
}
