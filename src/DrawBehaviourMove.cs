/*
 * Moves an actor by dragging. DrawStart records the pointer and actor start positions. DrawEnd
 * shifts the actor by the pointer's total movement, snapped to the grid, through TileManager, then
 * updates the edges of the resolved node and selects the actor.
 */
using UnityEngine;


internal class DrawBehaviourMove : IDrawBehaviour
{
    private DrawManager manager;
    private EdgeManager edgeManager;
    private NodeManager nodeManager;
    private TileManager tileManager;

    private Vector3 startPosDraw;
    private Vector3 startPosActor;
    private Vector3 offset;

    public DrawBehaviourMove(DrawManager manager)
    {
        this.manager = manager;
        tileManager = Main.GetManager<TileManager>();
        nodeManager = Main.GetManager<NodeManager>();
        edgeManager = Main.GetManager<EdgeManager>();
    }

    public void Hover(DrawEvent evt)
    {
    }
    
    public void DrawStart(DrawEvent evt)
    {
        // Start grab
        startPosDraw = evt.position;
        startPosActor = evt.actorFrom.Cell.WorldPosition;
        offset = Vector3.zero;
    }
    
    public void DrawUpdate(DrawEvent evt)
    {
        // Grabbing 
        
        var offset = evt.position - startPosDraw;

        var snap = startPosActor + offset;
        
        var cellSnap = CellEntity.QuantizeWorldPos(snap);
    }
    
    public void DrawCancelled()
    {
    }

    public void DrawEnd(DrawEvent evt)
    {
        var actorTo = evt.actorFrom;
        var actorKind = actorTo.Kind;
        var tile = FindUtils.ResolveTileFromNode(actorTo).GetActorAs<Tile>();
        // Example: an actor at (2,0,2), with the pointer moved from (5,0,5) to (7.4,0,5), gives
        // (4.4,0,2). QuantizeWorldPos then snaps that to the grid.
        tileManager.UpdateTilePos(tile, CellEntity.QuantizeWorldPos(startPosActor + (evt.position - startPosDraw)));
        var node = FindUtils.ResolveNodeFromTile(actorTo);
        // Edges are refreshed on the node resolved from the actor, after its tile has moved.
        edgeManager.UpdateEdgesAfterMove(node);
        manager.SetSelected(actorTo);
    }
    
    public void ClickNode(DrawEvent evt)
    {
        
    }

    public void ClickRelease()
    {
        
    }

    public void ClickEmptyRaw(DrawEvent evt)
    {
        manager.SetSelected(null);
    }
    
    public void DoubleClick(DrawEvent evt)
    {
        
    }

}
