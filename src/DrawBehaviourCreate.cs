/*
 * Runs create mode for drawing. A drag from an actor draws, replaces or erases edges one grid cell
 * at a time, and in edit mode it creates new actors on empty cells. DrawStart resets the operation
 * and the step history. The first DrawUpdate that yields an operation fixes it as Draw or Erase
 * for the rest of the drag and takes an undo snapshot. Each later DrawUpdate asks GetDrawResult or
 * GetEraseResult for a planned step, chaining from the last recorded step, then applies it through
 * the edge, node and tile managers. DrawEnd hands the snapshot to the undo manager and clears
 * locked-edge telegraphing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class DrawBehaviourCreate : IDrawBehaviour
{
    private UndoManager undoManager;
    private TileManager tileManager;
    private NodeManager nodeManager;
    private EdgeManager edgeManager;
    private ViewController viewController;
    private DrawManager manager;

    private SelectionLine selectionLine;

    /// <summary>
    /// Stays Nil until a DrawUpdate detects an operation. While it is Nil, updates that stay on the
    /// start cell change nothing.
    /// </summary>
    private DrawOperation currentOperation;
    /// <summary>
    /// Steps applied during the current drag. The last entry's edgeTo becomes the start actor of
    /// the next step, so the path grows from where the previous step ended. DrawStart clears it.
    /// </summary>
    private List<DrawResultData> currentHistory = new List<DrawResultData>();
    private List<HubEdgeCacheData> replaceEdgeCache = new List<HubEdgeCacheData>(8); 

    /// <summary>
    /// Taken before the first change of a drag and passed to the undo manager in DrawEnd, so the
    /// whole drag forms one undo step. It is set to null afterwards so a later drag takes a fresh
    /// one.
    /// </summary>
    private CmdDrawLines cmdUndo;

    /// <summary>
    /// The four horizontal unit directions that GetTargetPos snaps to. There is no vertical axis,
    /// so every step stays in the grid plane.
    /// </summary>
    private Vector3[] axes;
    
    private enum DrawOperation
    {
        Nil,
        Draw,
        Erase
    }

    private enum DrawResult
    {
        Nil,
        NewEdge,
        NewActorAndEdge,
        DeleteEdge,
        Skip,
        Replace,
    }

    /// <summary>
    /// One planned step: what to do, the line mode and actor kind to use, the world position
    /// reached, and the two edge endpoints. edgeTo is null while the target actor does not exist
    /// yet.
    /// </summary>
    private struct DrawResultData
    {
        public DrawResult result;
        public Edge.Types drawModeEdgeType;
        public Kind actorKind;
        public Vector3 position;
        public IActor edgeFrom;
        public IActor edgeTo;
    }
    
    public DrawBehaviourCreate(DrawManager manager, SelectionLine selectionLine)
    {
        this.manager = manager;
        undoManager = Main.GetManager<UndoManager>();
        tileManager = Main.GetManager<TileManager>();
        nodeManager = Main.GetManager<NodeManager>();
        edgeManager = Main.GetManager<EdgeManager>();
        viewController = Main.GetView<ViewController>();
        
        // Forward: 0
        // Right : 90
        // Back: 180
        // Left: 270
        axes = new[]
        {
            Vector3.forward,
            Vector3.right,
            Vector3.forward * -1,
            Vector3.right * -1,
        };
    }
    
    public void Hover(DrawEvent evt)
    {
        var actorTo = FindUtils.ResolveNodeFromTile(evt.actorFrom);
        manager.HighlightItem(actorTo);
    }

    public void DrawStart(DrawEvent evt)
    {
        var worldPos = evt.actorFrom.Cell.WorldPosition;

        // Seeds the eased position at the start cell, so the blend at the end of DrawUpdate starts
        // from the actor.
        easePos = worldPos;
        
        currentOperation = DrawOperation.Nil;
        currentHistory.Clear();
    }

    public void DrawUpdate(DrawEvent evt)
    {
        // The operation is chosen once per drag. A Nil detection, which happens while the pointer
        // is still on the start cell, returns early without a snapshot.
        if (currentOperation == DrawOperation.Nil)
        {
            currentOperation = DetectDrawOperation(evt);
            if (currentOperation == DrawOperation.Nil) return;
            // Snapshots the state before any edit, so undo restores the state from before the
            // whole drag.
            cmdUndo = CmdDrawLines.Snapshot();
        }

        DrawResultData resultData = new DrawResultData();
        
        if (currentOperation == DrawOperation.Draw)
        {
            resultData = GetDrawResult(evt, currentHistory);
        }
        else if (currentOperation == DrawOperation.Erase)
        {
            resultData = GetEraseResult(evt, currentHistory);
        }

        var easeResultPos = Vector3.zero;

        if (currentOperation == DrawOperation.Draw)
        {
            easeResultPos = resultData.position;
            // Every non-Nil step is recorded. For NewActorAndEdge this entry still has a null
            // edgeTo, and a second entry holding the created actor is appended below, so the last
            // entry points at the new actor.
            if (resultData.result != DrawResult.Nil)
            {
                currentHistory.Add(resultData);
            }

            switch (resultData.result)
            {
                case DrawResult.Nil:
                    break;
                case DrawResult.NewEdge:
                    manager.HighlightItem(resultData.edgeTo);
                    // Adds an edge of the current line mode to an existing neighbour that had no
                    // edge from the start actor.
                    edgeManager.AddEdge(resultData.edgeFrom, resultData.edgeTo, resultData.drawModeEdgeType);
                    manager.SetSelected(resultData.edgeTo);
                    break;
                case DrawResult.DeleteEdge:
                    manager.HighlightItem(resultData.edgeTo);
                    edgeManager.DeleteEdge(resultData.edgeFrom, resultData.edgeTo);
                    manager.SetSelected(resultData.edgeTo);
                    break;
                case DrawResult.NewActorAndEdge:
                    Kind kind = resultData.actorKind; 
                    // The line mode decides the created kind: Instant gives a tile relay, Forward
                    // a node relay, other modes keep the chosen kind.
                    if (resultData.drawModeEdgeType == Edge.Types.Instant)
                        kind = Tile.Types.Relay;
                    else if (resultData.drawModeEdgeType == Edge.Types.Forward)
                        kind = Node.Types.Relay;

                    manager.PreviewItem(kind, resultData.position);
                    
                    IActor createdActor = null;
                    
                    // The kind's genus decides which manager builds the actor, and species is cast
                    // to that genus's type enum.
                    if (kind.genus == Genus.Node)
                    {
                        var nodeType = (Node.Types)kind.species;
                        createdActor = nodeManager.AddNode(nodeType, resultData.position).node;
                    }
                    else
                    {
                        var tileType = (Tile.Types)kind.species;
                        createdActor = tileManager.AddTile(tileType, resultData.position);
                    }
                    
                    edgeManager.AddEdge(resultData.edgeFrom, createdActor, resultData.drawModeEdgeType);
                    // DrawResultData is a struct, so setting edgeTo here leaves the entry added
                    // above untouched. The copy appended next carries the new actor.
                    resultData.edgeTo = createdActor;
                    currentHistory.Add(resultData);
                    manager.SetSelected(createdActor);
                    break;
                case DrawResult.Skip:
                    // Skip changes no edge. A locked edge between the pair is telegraphed so the
                    // user sees why nothing happened.
                    if (resultData.edgeFrom != null && resultData.edgeTo != null)
                    {
                        var existingEdge = resultData.edgeFrom.Hub.FindEdge(resultData.edgeTo.Hub);
                        if (existingEdge != null && existingEdge.Locked)
                        {
                            manager.TelegraphLockedEdge(existingEdge);
                        }
                    }
                    manager.SetSelected(resultData.edgeTo);
                    break;
                case DrawResult.Replace:
                    // Replace deletes the existing edge first and then adds one of the current
                    // line mode, so the pair ends up joined by an edge of the chosen type.
                    edgeManager.DeleteEdge(resultData.edgeFrom, resultData.edgeTo);
                    edgeManager.AddEdge(resultData.edgeFrom, resultData.edgeTo, resultData.drawModeEdgeType);
                    manager.SetSelected(resultData.edgeTo);
                    break;
                default:
                    // Reached for results that GetDrawResult does not produce during a draw.
                    Debug.LogError("DrawBehaviourCreate - No case for " + resultData.result + " found");
                    break;
            }
        }

        if (currentOperation == DrawOperation.Erase)
        {
            easeResultPos = resultData.position;
            if (resultData.result != DrawResult.Nil)
            {
                currentHistory.Add(resultData);
            }
            switch (resultData.result)
            {
                case DrawResult.Nil:
                    break;
                case DrawResult.DeleteEdge:
                    manager.HighlightItem(resultData.edgeTo);
                    edgeManager.DeleteEdge(resultData.edgeFrom, resultData.edgeTo);
                    // Deletion is called with both argument orders, so the edge is removed
                    // whichever actor it was drawn from.
                    edgeManager.DeleteEdge(resultData.edgeTo, resultData.edgeFrom);
                    manager.SetSelected(resultData.edgeTo);
                    break;
                case DrawResult.Skip:
                    if (resultData.edgeFrom != null && resultData.edgeTo != null)
                    {
                        var existingEdge = resultData.edgeFrom.Hub.FindEdge(resultData.edgeTo.Hub);
                        if (existingEdge != null && existingEdge.Locked)
                        {
                            manager.TelegraphLockedEdge(existingEdge);
                        }
                    }
                    manager.SetSelected(resultData.edgeTo);
                    break;
                default:
                    Debug.LogError("DrawBehaviourCreate - No case for " + resultData.result + " found");
                    break;
            }
        }
        
        
        // Moves easePos by the fraction selectionLineEase toward this step's position. For
        // example, with ease 0.5, going from (0,0,0) toward (2,0,0) gives (1,0,0). A Nil erase
        // step still carries the pointer position.
        easePos = easePos + ((easeResultPos - easePos) * manager.selectionLineEase);
    }
    
    public void DrawCancelled()
    {
        manager.ClearLockedEdgesTelegraphing();
    }

    public void DrawEnd(DrawEvent evt)
    {
        if (cmdUndo != null)
        {
            undoManager.Execute(cmdUndo);
            cmdUndo = null;
        }
        
        if (currentHistory.Count == 0 || currentHistory[currentHistory.Count - 1].edgeTo != null)
            GetDrawResult(evt, currentHistory);
        
        manager.ClearLockedEdgesTelegraphing();

        // In Play mode the selection is dropped when the drag ends. In other modes the last drawn
        // actor stays selected.
        if (viewController.mode.Value == ViewController.Modes.Play)
        {
            manager.SetSelected(null);
        }
    }

    /// <summary>
    /// Decides the drag's operation from its first step. Dragging onto nothing, or onto an actor
    /// with no edge from the start, draws. Dragging onto an actor already joined by an edge erases,
    /// except for a locked Forward or Instant edge, which stays in draw mode and becomes a Skip
    /// that telegraphs the lock. The same cell yields Nil.
    /// </summary>
    private DrawOperation DetectDrawOperation(DrawEvent evt)
    {
        var actorFrom = FindUtils.ResolveNodeFromTile(evt.actorFrom);
        var actorTo = FindUtils.ResolveNodeFromTile(evt.actorTo);
        if (actorTo == null)
            return DrawOperation.Draw;

        Debug.Log($"Detect Draw op from {actorFrom.Cell.position.Value} to {actorTo.Cell.position.Value}");

        if (actorFrom.Cell.CellPosition == actorTo.Cell.CellPosition)
            return DrawOperation.Nil;;

        if (edgeManager.EdgeExists(actorFrom.Hub, actorTo.Hub))
        {
            var edge = actorFrom.Hub.FindEdge(actorTo.Hub);
            if (edge.Locked)
            {
                if (edge.EdgeType == Edge.Types.Forward || edge.EdgeType == Edge.Types.Instant)
                {
                    return DrawOperation.Draw;
                }
            }

            return DrawOperation.Erase;
        }

        return DrawOperation.Draw;
    }
    
    /// <summary>
    /// Plans one draw step from the event's start actor, or from the last recorded step's target.
    /// The event's target only matters for the same-cell check. The real target is the neighbouring
    /// cell chosen by GetTargetPos, so each step moves exactly one cell toward the pointer however
    /// far the pointer went.
    /// </summary>
    private DrawResultData GetDrawResult(DrawEvent evt, List<DrawResultData> history)
    {
        var actorFrom = FindUtils.ResolveNodeFromTile(evt.actorFrom);
        var actorTo = FindUtils.ResolveNodeFromTile(evt.actorTo);
        if (history != null)
        {
            if (history.Count > 0)
            {
                actorFrom = history[history.Count - 1].edgeTo;
            }
        }

        // Same Actor return actor at position
        if (actorTo != null && actorFrom.Cell.CellPosition == actorTo.Cell.CellPosition)
        {
            return new DrawResultData
            {
                result = DrawResult.Nil,
                position = evt.position,
                actorKind = manager.nodeMode.Value,
                drawModeEdgeType = manager.lineMode.Value,
                edgeFrom = actorFrom,
                edgeTo = null
            };
        }

        var startPos = actorFrom.Cell.WorldPosition;

        var worldPos = GetTargetPos(startPos, evt.position);
        // The cell one step from actorFrom in the snapped direction. Whatever actor lives there
        // decides the result.
        var cellPos = CellEntity.TransformWorldToCell(worldPos);

        // Search for targetActor
        actorTo = tileManager.FindActorByCellPos(cellPos);

        if (actorTo == null)
        {
            // An empty neighbour cell yields a new actor only in edit mode. Otherwise the step is
            // Nil and nothing is recorded.
            if (viewController.IsInEditMode)
            {
                var selectionPos = actorFrom.Cell.WorldPosition;
                var worldEndPos = GetTargetPos(selectionPos, evt.position);

                // Default kind only. The switch replaces it from the actor mode, and an unknown
                // mode throws.
                Kind actor = Node.Types.Relay;
                switch (manager.actorMode.Value)
                {
                    case ActorTypes.Node:
                        actor = manager.nodeMode.Value;
                        break;
                    case ActorTypes.Tile:
                        actor = manager.tileMode.Value;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Once more than one step is recorded, painted actors become the plain relay of
                // the chosen genus.
                if (history.Count > 1)
                {
                    actor = GetValidPaintKind(actor);
                }

                return new DrawResultData
                {
                    result = DrawResult.NewActorAndEdge,
                    position = worldEndPos,
                    actorKind = actor,
                    drawModeEdgeType = manager.lineMode.Value,
                    edgeFrom = actorFrom,
                    edgeTo = null
                };
            }
            
            return new DrawResultData
            {
                result = DrawResult.Nil,
                position = evt.position,
                actorKind = manager.nodeMode.Value,
                drawModeEdgeType = manager.lineMode.Value,
                edgeFrom = actorFrom,
                edgeTo = null
                
            };
        }

        // Outside Forward mode a Blank tile is treated like an empty cell and gets a new actor of
        // the node mode's kind, even outside edit mode. In Forward mode it falls through to the
        // edge checks.
        if (actorTo.Kind == Tile.Types.Blank && manager.lineMode.Value != Edge.Types.Forward)
        {
            var selectionPos = actorFrom.Cell.WorldPosition;
            var worldEndPos = GetTargetPos(selectionPos, evt.position);
                
            return new DrawResultData
            {
                result = DrawResult.NewActorAndEdge,
                position = worldEndPos,
                actorKind = manager.nodeMode.Value,
                drawModeEdgeType = manager.lineMode.Value,
                edgeFrom = actorFrom,
                edgeTo = null
            };
        }

        if (edgeManager.EdgeExists(actorFrom.Hub, actorTo.Hub))
        {
            var edge = actorFrom.Hub.FindEdge(actorTo.Hub);
            if (edge != null)
            {
                // If the edge already has the current line mode, or is locked, there is nothing to
                // change, so the step is Skip. Any other existing edge is Replaced with one of the
                // current mode.
                if (edge.EdgeType == (Edge.Types)manager.lineMode || edge.Locked)
                {
                    return new DrawResultData
                    {
                        result = DrawResult.Skip,
                        position = actorTo.Cell.WorldPosition,
                        actorKind = actorTo.Kind,
                        drawModeEdgeType = manager.lineMode.Value, 
                        edgeFrom = actorFrom,
                        edgeTo = actorTo
                    };
                }
            }

            return new DrawResultData
            {
                result = DrawResult.Replace,
                position = actorTo.Cell.WorldPosition,
                actorKind = actorTo.Kind,
                drawModeEdgeType = manager.lineMode.Value,
                edgeFrom = actorFrom,
                edgeTo = actorTo
            };

        }
        else
        {
            return new DrawResultData
            {
                result = DrawResult.NewEdge,
                position = actorTo.Cell.WorldPosition,
                actorKind = actorTo.Kind,
                drawModeEdgeType = manager.lineMode.Value,
                edgeFrom = actorFrom,
                edgeTo = actorTo
            };
        }
    }

    /// <summary>
    /// Maps a kind to the relay of its own genus. Genera without a relay log an error and yield
    /// Tile.Types.Blank.
    /// </summary>
    private Kind GetValidPaintKind(Kind actor)
    {
        switch (actor.genus)
        {
            case Genus.Node:
                return Node.Types.Relay;
            case Genus.Tile:
                return Tile.Types.Relay;
            case Genus.Nil:
            case Genus.Bus:
            default:
                Debug.LogError($"Actor of kind {actor} is does have a valid conversion to kind eligible for painting");
                return Tile.Types.Blank;
        }
    }

    /// <summary>
    /// Plans one erase step. The target is the actor under the pointer rather than a snapped
    /// neighbour. A missing endpoint gives Skip, the same cell gives Nil, a locked edge gives Skip,
    /// an unlocked edge gives DeleteEdge, and no edge gives Nil.
    /// </summary>
    private DrawResultData GetEraseResult(DrawEvent evt, List<DrawResultData> history)
    {
        var actorFrom = FindUtils.ResolveNodeFromTile(evt.actorFrom);
        var actorTo = FindUtils.ResolveNodeFromTile(evt.actorTo);
        // A Skip with a null target is still recorded. The step after it then starts from null and
        // is a Skip too.
        if (history != null && history.Count > 0)
            actorFrom = history[history.Count - 1].edgeTo;

        if (actorTo == null || actorFrom == null)
        {
            return new DrawResultData
            {
                result = DrawResult.Skip,
                edgeFrom = actorFrom,
                edgeTo = actorTo,
                position = evt.position
            };
        }

        // Same Actor return actor at position
        if (actorFrom.Cell.CellPosition == actorTo.Cell.CellPosition)
        {
            return new DrawResultData
            {
                result = DrawResult.Nil,
                position = evt.position,
                actorKind = manager.nodeMode.Value,
                drawModeEdgeType = manager.lineMode.Value,
                edgeFrom = actorFrom,
                edgeTo = null
            };
        }
        
        if (edgeManager.EdgeExists(actorFrom.Hub, actorTo.Hub)) {
            if (actorFrom.Hub.FindEdge(actorTo.Hub).Locked)
            {
                return new DrawResultData
                {
                    result = DrawResult.Skip,
                    edgeFrom = actorFrom,
                    edgeTo = actorTo,
                    position = evt.position
                };
            }
            
            return new DrawResultData
            {
                result = DrawResult.DeleteEdge,
                edgeFrom = actorFrom,
                edgeTo = actorTo,
                position = evt.position
            };
        }

        return new DrawResultData
        {
            result = DrawResult.Nil,
            edgeFrom = actorFrom,
            edgeTo = actorTo,
            position = evt.position
        };
    }

    public void ClickNode(DrawEvent evt)
    {
        manager.SetSelected(evt.actorTo);
    }

    /// <summary>
    /// Only Play mode clears the selection on release.
    /// </summary>
    public void ClickRelease()
    {
        if (viewController.mode.Value == ViewController.Modes.Play)
        {
            manager.SetSelected(null);
        }
    }

    /// <summary>
    /// In edit mode, double-clicking empty space adds an actor of the selected actor mode through
    /// the empty-add commands, and a new node is also passed to ForceDraw. Outside edit mode, empty
    /// space and locked actors are ignored. Any other clicked actor is replaced.
    /// </summary>
    public void DoubleClick(DrawEvent evt)
    {
        IActor actor = evt.actorTo;
        if (actor == null && viewController.IsInEditMode)
        {
            Vector3 spawnPosition = evt.position;
            switch (manager.actorMode.Value) 
            {
                case ActorTypes.Node:
                    var node = CmdEmptyAddNode.Perform(manager.nodeMode.Value, spawnPosition);
                    manager.ForceDraw(node);
                    return;
                case ActorTypes.Tile:
                    CmdEmptyAddTile.Perform(manager.tileMode.Value, spawnPosition);
                    return;
                default:
                    Debug.Log($"Draw mode create does not know how to handle actor type {manager.actorMode.Value}");
                    return;
            }
        }
        
        if (!viewController.IsInEditMode)
        {
            if (actor == null || actor.Locked) return;
        }

        // The replacement kind follows actorMode: nodeMode for Node, and tileMode for every other
        // mode.
        CmdReplaceActor.Perform(actor, manager.actorMode.Value == ActorTypes.Node
                                               ? manager.nodeMode.Value
                                               : manager.tileMode.Value);
    }

    public void ClickEmptyRaw(DrawEvent evt)
    {
        manager.SetSelected(null);
    }

    /// <summary>
    /// Eased follow position. DrawStart resets it and DrawUpdate blends it toward each step's
    /// position.
    /// </summary>
    private Vector3 easePos;

    /// <summary>
    /// Picks the axis whose dot product with the pointer direction is largest, then steps one
    /// cellSize from startPos along it. Example: start (0,0,0) and pointer (3,0,1) give a direction
    /// of about (0.95,0,0.32). The dots are 0.32, 0.95, -0.32 and -0.95, so right wins and the
    /// result is (cellSize,0,0). Ties keep the earlier axis because the comparison is strict. If
    /// the pointer is on startPos the direction is zero, every dot is 0, and forward is chosen.
    /// </summary>
    private Vector3 GetTargetPos(Vector3 startPos, Vector3 worldPos)
    {
        var dir = worldPos - startPos;
        dir.Normalize();

        var transformDir = new Vector3(1f,0,0);
        var maxDot = -1f;
        for (int i = 0; i < axes.Length; i++)
        {
            var dot = Vector3.Dot(axes[i], dir);
            if (dot > maxDot)
            {
                maxDot = dot;
                transformDir = axes[i];
            }
        }

        return startPos + transformDir * Main.instance.cellSize;
    }
}
