/*
 * Creates links when the drag is released. While dragging, it renders a selection line from the
 * start actor to the pointer using the current line mode. On release it links the start actor to
 * the actor under the pointer. If there is no such actor, or it is a Blank tile, it creates a node
 * one cell away and links to that instead. The step direction comes from the start actor's own
 * transform axes, including up and down. Double-click retypes a clicked node or adds a node or
 * tile, and a raw click on empty space adds a node at the quantized position unless Alt is held.
 */
using System;
using DG.Tweening;
using UnityEngine;

internal class DrawBehaviourCreateLegacy : IDrawBehaviour
{
    private UndoManager undoManager;
    private TileManager tileManager;
    private NodeManager nodeManager;
    private EdgeManager edgeManager;
    private DrawManager manager;
    private SelectionLine selectionLine;
    
    public DrawBehaviourCreateLegacy(DrawManager manager, SelectionLine selectionLine)
    {
        this.manager = manager;
        this.selectionLine = selectionLine;
        undoManager = Main.GetManager<UndoManager>();
        tileManager = Main.GetManager<TileManager>();
        nodeManager = Main.GetManager<NodeManager>();
        edgeManager = Main.GetManager<EdgeManager>();
    }
    
    public void Hover(DrawEvent evt)
    {
    }

    public void DrawStart(DrawEvent evt)
    {
        var worldPos = evt.actorFrom.Cell.WorldPosition;
        var edgeType = manager.lineMode.Value;
        selectionLine.Render(worldPos, worldPos, edgeType);
    }

    public void DrawUpdate(DrawEvent evt)
    {
        var edgeType = manager.lineMode.Value;
        selectionLine.Render(evt.actorFrom.Cell.WorldPosition, evt.position, edgeType);
    }
    
    public void DrawCancelled()
    {
        selectionLine.Hide();
    }

    public void DrawEnd(DrawEvent evt)
    {
        selectionLine.Hide();
        var edgeType = manager.lineMode.Value;
        var actorTo = evt.actorTo;

        // A Blank tile counts as no target, so the release falls through to creating a node.
        if (actorTo != null && actorTo.Kind == Tile.Types.Blank) {
            actorTo = null;
        }

        if (actorTo != null)
        {
            edgeManager.AddEdge(evt.actorFrom, actorTo, edgeType);
            return;
        }

        var worldPos = evt.actorFrom.Cell.WorldPosition;
        var dir = evt.position - worldPos;
        dir.Normalize();
        var transformDir = new Vector3(1f,0,0);
        var maxDot = -1f;
        // Six axes from the start actor's transform, so steps follow its rotation and can go up or
        // down. The dot-product loop below picks the one closest to the pointer direction.
        var axes = new[]
        {
            evt.actorFrom.Instance.Transform.forward,
            evt.actorFrom.Instance.Transform.right,
            evt.actorFrom.Instance.Transform.up,
            evt.actorFrom.Instance.Transform.forward * -1,
            evt.actorFrom.Instance.Transform.right * -1,
            evt.actorFrom.Instance.Transform.up * -1,
        };
        for (int i = 0; i < axes.Length; i++)
        {
            var dot = Vector3.Dot(axes[i], dir);
            if (dot > maxDot)
            {
                maxDot = dot;
                transformDir = axes[i];
            }
        }

        var endPos = evt.actorFrom.Cell.WorldPosition + transformDir * Main.instance.cellSize;
        var cellPos = CellEntity.TransformWorldToCell(endPos);
        // If a node already occupies the chosen cell, the release ends without creating or linking
        // anything.
        if (nodeManager.FindNodeByCellPos(cellPos) != null) {
            return;
        }
        var destNode = CmdEmptyAddNode.Perform(manager.nodeMode.Value, endPos);
        edgeManager.AddEdge(evt.actorFrom, destNode, edgeType);
    }

    public void ClickNode(DrawEvent evt)
    {
        manager.SetSelected(evt.actorTo);
    }
    
    public void ClickRelease()
    {
        
    }

    public void DoubleClick(DrawEvent evt)
    {
        // A double-clicked node is retyped in place. Anything else, including a tile, falls
        // through to creating a new actor at the click position.
        if (evt.actorTo != null && evt.actorTo.IsNode())
        {
            evt.actorTo.GetActorAs<Node>().SetType(manager.nodeMode.Value);
            return;
        }
        
        var worldPos = evt.position;
        switch (manager.actorMode.Value)
        {
            case ActorTypes.Node:
                var result = nodeManager.AddNode(manager.nodeMode.Value, worldPos);
                var node = result.node;
                manager.ForceDraw(node);
                break;
            case ActorTypes.Tile:
                tileManager.AddTile(manager.tileMode.Value, worldPos);
                break;
            default:
                Debug.Log($"Draw mode create does not know how to handle actor type {manager.actorMode.Value}");
                break;
        }
    }

    public void ClickEmptyRaw(DrawEvent evt)
    {
        if (InputManager.GetKey(KeyCodeSpecial.Alt)) {
            return;
        }
        
        if (evt.actorTo == null)
        {
            // Snaps the click to the grid before adding the node.
            var worldPos = CellEntity.QuantizeWorldPos(evt.position);
            var result = nodeManager.AddNode(manager.nodeMode.Value, worldPos);
            var node = result.node;
            manager.ForceDraw(node);
        }
    }

}
