/*
 * Passes the view model's selected node to a grid element model as a one-item list, or as an empty
 * list when there is none. The selection binding is active only while the view is visible, and
 * hiding it clears the grid's nodes.
 */
using System.Collections.Generic;
using MonsterLove.Data;
using UnityEngine;

public class InfoNoteView : MonoBehaviour
{
    private InfoNotePModel viewModel;
    public GridElementPModel gridPModel;
    private List<Node> nodes = new List<Node>();

    private void Awake()
    {
        viewModel = Main.GetView<InfoNotePModel>();
        viewModel.visible.Bind(OnVisibleChanged);
    }

    private void OnVisibleChanged(bool visible)
    {
        gameObject.SetActive(visible);
        if (visible)
        {
            viewModel.selected.Bind(OnNodeChanged);
        }
        else
        {
            viewModel.selected.Unbind(OnNodeChanged);
            OnNodeChanged(null);
        }
    }

    private void OnNodeChanged(Node node)
    {
        // The same list object is cleared and refilled on every change.
        nodes.Clear();
        if (node != null) nodes.Add(node);
        gridPModel.SetNodes(nodes);
    }
}
