/*
 * Drives the bottom toolbar's buttons from the TonePModel and ToolsPanelPModel presenters. Awake
 * collects the node, tile and line-mode buttons under this object, wires their left and right
 * clicks to presenter calls, and binds each button to its kind's enabled and visible properties.
 * Selection and line-mode changes come back as callbacks that mark the matching button selected
 * and record which row it sits in. OnIsExpandedChanged then uses those row indices to offset the
 * panels when the bar collapses to one row. The selection callback is bound only while the toolbar
 * is visible.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BottomToolbarView : MonoBehaviour
{
    #region Inspector members
    /// <summary>
    /// Height of one row: the collapsed bar is one row tall and the expanded bar is rowHeight *
    /// expandedRowCount, e.g. 50 * 3 = 150.
    /// </summary>
    public float rowHeight = 50f;
    public int expandedRowCount = 3;
    #endregion

    List<NodeTypeButton> nodeTypeButtons = new List<NodeTypeButton>();
    List<TileTypeButton> tileTypeButtons = new List<TileTypeButton>();
    List<ToolsLineModeButton> lineModeBtns = new List<ToolsLineModeButton>();    
    /// <summary>
    /// Row offset applied to tileModeOffsetPanel when collapsed, taken from the selected node or
    /// tile button's parent position; it starts at 2 until a selection arrives.
    /// </summary>
    int tileOffestIndex = 2;

    TonePModel viewModel;
    ToolsPanelPModel toolsPanelPModel;

    public CanvasGroup canvasGroup;
    RectTransform rect;


    public TwirlButton twirlButton;
    public RectTransform lineModeOffsetPanel;
    public RectTransform tileModeOffsetPanel;
    /// <summary>
    /// Row offset applied to lineModeOffsetPanel when collapsed, taken from the selected line-mode
    /// button's own position.
    /// </summary>
    int lineModeOffsetIndex;       

    void Awake()
    {
        rect = GetComponent<RectTransform>();        

        viewModel = Main.GetView<TonePModel>();
        toolsPanelPModel = Main.GetView<ToolsPanelPModel>();
        
        // Passing true includes inactive children, so buttons in hidden rows are wired as well;
        // the list is filled in place.
        GetComponentsInChildren(true, nodeTypeButtons);

        foreach (NodeTypeButton btn in nodeTypeButtons)
        {
            btn.Triggered += OnNodeTypeTriggered;
            btn.TriggeredRightClick += OnNodeEnabledTriggered;
            viewModel.GetKindEnabledProp(btn.data).Bind(btn.OnKindEnabledChanged);
            viewModel.GetKindVisibleProp(btn.data).Bind(btn.OnKindVisibleChanged);
        }

        GetComponentsInChildren(true, tileTypeButtons);

        foreach(TileTypeButton btn in tileTypeButtons)
        {
            // Outside the editor the Map tile kind is forced disabled and hidden, and its button
            // gets no handlers or bindings, so clicking it does nothing.
            if(btn.data == Tile.Types.Map && !Application.isEditor)
            {
                viewModel.GetKindEnabledProp(btn.data).Value = false;
                viewModel.GetKindVisibleProp(btn.data).Value = false;
            }
            else
            {
                btn.Triggered += OnTileTypeTriggered;
                btn.TriggeredRightClick += OnTileEnabledTriggered;
                viewModel.GetKindEnabledProp(btn.data).Bind(btn.OnKindEnabledChanged);
                viewModel.GetKindVisibleProp(btn.data).Bind(btn.OnKindVisibleChanged);
            }
        }

        GetComponentsInChildren(true, lineModeBtns);

        for (int i = 0; i < lineModeBtns.Count; i++)
        {
            lineModeBtns[i].Triggered += OnLineModeTriggered;
            lineModeBtns[i].TriggeredRightClick += OnLineModeKindTriggered;
            // Line-mode button data is an Edge.Types value and is cast to Kind to reach the shared
            // per-kind properties.
            viewModel.GetKindEnabledProp((Kind)lineModeBtns[i].data).Bind(lineModeBtns[i].OnKindEnabledChanged);
            viewModel.GetKindVisibleProp((Kind)lineModeBtns[i].data).Bind(lineModeBtns[i].OnKindVisibleChanged);
        }

        viewModel.isExpanded.Bind(OnIsExpandedChanged);
        toolsPanelPModel.lineMode.Bind(OnLineModeChanged);

        twirlButton.Triggered += OnTwirlTriggered;
    }

    void Start()
    {
        viewModel.visible.Bind(OnVisibleChanged);
    }

    /// <summary>
    /// Turns the GameObject and the CanvasGroup's interaction and raycast blocking on or off
    /// together, and holds the selection binding only while shown, so a hidden toolbar ignores
    /// selection changes.
    /// </summary>
    protected void OnVisibleChanged(bool visible)
    {
        gameObject.SetActive(visible);
        canvasGroup.interactable = visible;
        canvasGroup.blocksRaycasts = visible;

        if (visible)
        {
            viewModel.selected.Bind(OnSelectionChanged);
        }
        else
        {
            viewModel.selected.Unbind(OnSelectionChanged);
        }
    }

    /// <summary>
    /// Marks the node or tile button whose data matches the selected actor type and index and
    /// clears the rest. The row is the parent RectTransform's y divided by 50, and the offset is 2
    /// minus that row; e.g. a parent at y = 50 gives row 1 and offset 1, and y = -50 gives row -1
    /// and offset 3.
    /// </summary>
    void OnSelectionChanged(ActorSelectedItem item)
    {
        for (int i = 0; i < nodeTypeButtons.Count; i++)
        {
            NodeTypeButton button = nodeTypeButtons[i];
            bool selected = item.type == ActorTypes.Node && item.index == (int)button.data;
            button.Selected = selected;            
            if (selected)
            {
                int gridX = Mathf.RoundToInt(button.transform.parent.GetComponent<RectTransform>().anchoredPosition.y / 50);
                tileOffestIndex = 2 - gridX; 
            }
        }

        // Node and tile selections share tileOffestIndex; if no button matches, the previous
        // offset is kept.
        for (int i = 0; i < tileTypeButtons.Count; i++)
        {
            TileTypeButton button = tileTypeButtons[i];
            bool selected = item.type == ActorTypes.Tile && item.index == (int)button.data;
            button.Selected = selected;
            if (selected)
            {
                int gridX = Mathf.RoundToInt(button.transform.parent.GetComponent<RectTransform>().anchoredPosition.y / 50);
                tileOffestIndex = 2 - gridX; //What we want is the inverse curve
            }
        }
    }

    private void OnLineModeChanged(Edge.Types newLineMode)
    {
        for (int i = 0; i < lineModeBtns.Count; i++)
        {
            // Unlike the node and tile case, the row here is read from the button's own
            // RectTransform, not its parent.
            bool selected = lineModeBtns[i].data == newLineMode;
            lineModeBtns[i].Selected = selected;
            if (selected)
            {
                int gridY = Mathf.RoundToInt(lineModeBtns[i].GetComponent<RectTransform>().anchoredPosition.y / 50);
                lineModeOffsetIndex = 2 - gridY;
            }
        }
    }

    /// <summary>
    /// Sets the bar height to one row or expandedRowCount rows and updates the twirl arrow. When
    /// collapsed, each offset panel's y becomes its stored index times 50 (index 3 gives y = 150);
    /// when expanded, both return to y = 0. The offsets are read only here, so a selection made
    /// while collapsed moves the panels on the next expand toggle.
    /// </summary>
    void OnIsExpandedChanged(bool isExpanded)
    {
        Vector2 size = rect.sizeDelta;
        size.y = isExpanded ? rowHeight * expandedRowCount : rowHeight;
        rect.sizeDelta = size;
        twirlButton.SetTwirled(isExpanded);

        if (lineModeOffsetPanel != null)
        {
            Vector2 pos = lineModeOffsetPanel.anchoredPosition;
            pos.y = isExpanded ? 0 : lineModeOffsetIndex * 50;
            lineModeOffsetPanel.anchoredPosition = pos;
        }

        if (tileModeOffsetPanel!=null)
        {
            Vector2 pos = tileModeOffsetPanel.anchoredPosition;

            pos.y = isExpanded ? 0 : tileOffestIndex *50;
            tileModeOffsetPanel.anchoredPosition = pos;
        }
    }

    void OnNodeTypeTriggered(Node.Types nodeType)
    {
        viewModel.SetNodeType(nodeType);
    }

    /// <summary>
    /// Right clicks toggle a kind's enabled flag; left clicks choose the draw type.
    /// </summary>
    void OnNodeEnabledTriggered(Node.Types nodeType)
    {
        ToggleKindEnabled(nodeType);
    }

    void OnTileTypeTriggered(Tile.Types tileType)
    {
        viewModel.SetTileType(tileType);
    }

    void OnTileEnabledTriggered(Tile.Types tileType)
    {
        ToggleKindEnabled(tileType);
    }

    #region Edges
    /// <summary>
    /// A right click on a line-mode button toggles that edge kind's enabled flag on the presenter.
    /// </summary>
    void OnLineModeKindTriggered(Edge.Types lineMode)
    {
        viewModel.ToggleKindEnabled(lineMode);
    }

    /// <summary>
    /// The highlight is not set here; it changes only in OnLineModeChanged when
    /// toolsPanelPModel.lineMode updates.
    /// </summary>
    void OnLineModeTriggered(Edge.Types lineMode)
    {
        toolsPanelPModel.SetLineMode(lineMode);
    }
    #endregion

    void ToggleKindEnabled(Kind kind)
    {
        viewModel.ToggleKindEnabled(kind);
    }

    /// <summary>
    /// Flips the presenter's isExpanded, which returns to OnIsExpandedChanged through the binding
    /// made in Awake.
    /// </summary>
    void OnTwirlTriggered()
    {
        viewModel.ToggleExpanded();
    }
}
