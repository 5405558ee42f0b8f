/*
 * Handles selection only. Hovering highlights the actor under the pointer and clicking empty space
 * clears the selection; drags, clicks on nodes and double-clicks do nothing.
 */
using UnityEngine;

internal class DrawBehaviourSelect : IDrawBehaviour
{
    private DrawManager manager;
    private EdgeManager edgeManager;
    private LevelManager levelManager;
    
    public DrawBehaviourSelect(DrawManager manager)
    {
        this.manager = manager;
        edgeManager = Main.GetManager<EdgeManager>();
        levelManager = Main.GetManager<LevelManager>();
    }

    public void Hover(DrawEvent evt)
    {
        manager.HighlightItem(evt.actorFrom);
    }
    
    public void DrawStart(DrawEvent evt)
    {
    }

    public void DrawUpdate(DrawEvent evt)
    {
    }
    
    public void DrawCancelled()
    {
    }

    public void DrawEnd(DrawEvent evt)
    {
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
