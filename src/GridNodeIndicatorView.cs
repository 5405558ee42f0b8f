/*
 * Keeps one indicator button per node of the view model, created from a pool in list order, and
 * releases any extra buttons when the list gets shorter. Each button is marked Selected when its
 * node is the model's selected node and Focused when it is the globally selected node. The view
 * updates these marks whenever either of those selections changes. Clicking a button makes its
 * node the selected node.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GridNodeIndicatorView : MonoBehaviour
{
    public GridElementPModel viewModel;      
	public GameObject gridBtnPrefab;
    public Color defaultColor;
    public Color selectedColor;

    /// <summary>
    /// Kept in the same order as the model's node list, so buttons[i] always shows nodeList[i]
    /// after OnNodesChanged.
    /// </summary>
    List<GridNodeIndicatorBtn> buttons;        
    
    Image image;

    void Awake()
    {
        image = GetComponent<Image>();
	   	buttons = new List<GridNodeIndicatorBtn>();
    }
  
    void OnEnable()
   	{
      	viewModel.nodes.Bind(OnNodesChanged);
        viewModel.selected.Bind(OnSelectedChanged);
        viewModel.selectedNode.Bind(OnSelectedNodeChanged);
        viewModel.selectedNodeGlobal.Bind(OnFocusedNodeChanged);
	}

    void OnDisable()
    {
        viewModel.nodes.Unbind(OnNodesChanged);
        viewModel.selected.Unbind(OnSelectedChanged);
        viewModel.selectedNode.Unbind(OnSelectedNodeChanged);
        viewModel.selectedNodeGlobal.Unbind(OnFocusedNodeChanged);
    }

    // VIEW LOGIC

    void OnNodesChanged(List<Node> nodeList)
    {
        // A null list leaves the current buttons as they are, instead of clearing them.
        if (nodeList == null)
            return;

		for (int i = 0; i < nodeList.Count; i++) 
       	{			
            if (i >= buttons.Count)
                buttons.Add(SpawnBtn());

        	GridNodeIndicatorBtn btn = buttons[i];
	        // Reused buttons get their node assigned again, so their color, icon and marks follow
	        // the new list without being respawned.
	        btn.Node = nodeList[i];
            btn.Selected = nodeList[i] == viewModel.selectedNode.Value;
            btn.Focused = nodeList[i] == viewModel.selectedNodeGlobal.Value;
        }

        // clean up unused buttons
        int lastIndex = nodeList.Count - 1;
        // Runs from the end backwards because KillBtn removes each button from the list while the
        // loop is still running.
        for (int i = buttons.Count - 1; i > lastIndex; i--) 
       	{
            GridNodeIndicatorBtn btn = buttons[i];
            KillBtn(btn);
        }
    }

    void OnSelectedChanged(bool isSelected)
    {

    }

    // when either node column or selected node global changes
    void OnSelectedNodeChanged(Node node)
    {
        for (int i = 0; i < buttons.Count; i++)
            buttons[i].Selected = buttons[i].Node == node;
    }

    void OnFocusedNodeChanged(Node node)
    {
        for (int i = 0; i < buttons.Count; i++)
            buttons[i].Focused = buttons[i].Node == node;
    }

    // BUTTON MANAGEMENT

    GridNodeIndicatorBtn SpawnBtn()
    {
        GameObject btnObj = PoolManager.SpawnObject(gridBtnPrefab);
        // The button is placed under this strip's RectTransform, so the strip's own layout decides
        // its position.
        btnObj.GetComponent<RectTransform>().SetParent(GetComponent<RectTransform>());
        GridNodeIndicatorBtn btn = btnObj.GetComponent<GridNodeIndicatorBtn>();
        btn.Triggered += OnIndicatorTriggered;
        return btn;
    }

    /// <summary>
    /// The Triggered handler is removed before the button goes back to the pool, so a reused button
    /// does not select a node twice.
    /// </summary>
    void KillBtn(GridNodeIndicatorBtn btn)
    {
        buttons.Remove(btn);
        btn.Triggered -= OnIndicatorTriggered;
        PoolManager.ReleaseObject(btn.gameObject);
    }

    void OnIndicatorTriggered(Node node)
    {
        viewModel.SetSelectedNode(node, false);
    }
}
