/*
 * Deletes actors. A click deletes the actor the click started on, and dragging deletes each actor
 * under the pointer; in both cases FindUtils.ResolveTileFromNode maps the event actor first. Nodes
 * are removed through NodeManager.DeleteNode and tiles are destroyed directly. In Play mode locked
 * actors are kept. Clicking empty space clears the selection.
 */
using UnityEngine;

internal class DrawBehaviourErase : IDrawBehaviour
{
    private TileManager tileManager;
    private NodeManager nodeManager;
    private EdgeManager edgeManager;
    private ViewController viewController;
    private DrawManager manager;

    public DrawBehaviourErase(DrawManager manager)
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
    }

    public void DrawUpdate(DrawEvent evt)
    {
        var actorTo = FindUtils.ResolveTileFromNode(evt.actorTo);
        DeleteActor(actorTo);
    }
    
    public void DrawCancelled()
    {
    }

    public void DrawEnd(DrawEvent evt)
    {
    }
    
    public void ClickNode(DrawEvent evt)
    {
        var actorFrom = FindUtils.ResolveTileFromNode(evt.actorFrom);
        DeleteActor(actorFrom);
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

    /// <summary>
    /// Only Play mode protects locked actors. Other modes delete them as well.
    /// </summary>
    private bool CanDelete(IActor actor)
    {
        if (viewController.mode.Value == ViewController.Modes.Play)
        {
            if (actor.Locked == true)
            {
                return false;
            }
        }
        
        return true;
    }
    
    private void DeleteActor(IActor actor)
    {
        if (actor == null)
        {
            return;
        }
        // Actor types other than Node and Tile are ignored.
        switch (actor.ActorType)
        {
            case ActorTypes.Node:
                if (CanDelete(actor))
                {
                    var node = actor.GetActorAs<Node>();
                    nodeManager.DeleteNode(node);
                }
                break;
            case ActorTypes.Tile:
                if (CanDelete(actor))
                {
                    var tile = actor.GetActorAs<Tile>();
                    tile.Destroy();
                }
                break;
        }
    }
}
