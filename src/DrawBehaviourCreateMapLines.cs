/*
 * Links Map tiles by dragging across them. DrawStart stores the start actor in from. Each
 * DrawUpdate whose from and to are distinct Map tiles toggles the edge between them: it deletes
 * the edge if one exists, and otherwise adds one of the current line mode. from then moves to the
 * new tile, so the path continues from there. DrawEnd clears from, and the other callbacks do
 * nothing.
 */
using UnityEngine;

internal class DrawBehaviourCreateMapLines : IDrawBehaviour
{
    private TileManager tileManager;
    private NodeManager nodeManager;
    private EdgeManager edgeManager;
    private ViewController viewController;
    private DrawManager manager;

    private IActor from;
    
    public DrawBehaviourCreateMapLines(DrawManager manager)
    {
        this.manager = manager;
        tileManager = Main.GetManager<TileManager>();
        nodeManager = Main.GetManager<NodeManager>();
        edgeManager = Main.GetManager<EdgeManager>();
        viewController = Main.GetView<ViewController>();
    }

    public void Hover(DrawEvent evt)
    {
        
    }
    
    public void DrawStart(DrawEvent evt)
    {
        from = evt.actorFrom;
    }

    public void DrawUpdate(DrawEvent evt)
    {
        var to = evt.actorTo;
        Debug.Log($"Draw Update from {from} to {to}");
        if (from == null || from.Kind != Tile.Types.Map) {
            return;
        }
        
        if (to == null || to.Kind != Tile.Types.Map) {
            return;
        }
        
        if (from == to) {
            return;
        }

        // An existing edge is toggled off rather than duplicated, and from still advances to the
        // new tile.
        if (edgeManager.EdgeExists(from.Hub, to.Hub)) {
            edgeManager.DeleteEdge(from, to);
            Debug.Log($"Virtual edge deleted {from.Cell.position.Value} to {to.Cell.position.Value}");
            from = to;
            return;
        }

        var edgeType = manager.lineMode.Value;
        edgeManager.AddEdge(from.Hub, to.Hub, edgeType);
        Debug.Log($"Map edge created {from.Cell.position.Value} to {to.Cell.position.Value}");
        from = to;
    }

    public void DrawCancelled()
    {
        
    }

    public void DrawEnd(DrawEvent evt)
    {
        from = null;
    }

    public void ClickNode(DrawEvent evt)
    {
        
    }

    public void ClickRelease()
    {
        
    }

    public void ClickEmptyRaw(DrawEvent evt)
    {
        
    }
    
    public void DoubleClick(DrawEvent evt)
    {
        
    }

    /// <summary>
    /// When the actor's kind equals the kind cast from Genus.Node and a tile exists at its cell,
    /// returns that tile. Otherwise it returns the actor unchanged.
    /// </summary>
    private IActor ResolveTileNode(IActor actor) {
        if (actor != null && actor.Kind == (Kind)Genus.Node) {
            Tile tile = tileManager.FindTileByCellPos(actor.Cell.CellPosition);
            if (tile != null) {
                return tile;
            }
        }
        return actor;
    }
    
}
