using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The draggable thumb of an XYPanel: reports the start and end of a drag and where the pointer is,
/// in screen pixels, while dragging.
/// </summary>
public class XYPanelThumb : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public event Action DragStarted;
    public event Action DragStopped;
    public event Action<PointerEventData> Dragged;

    bool dragging;


    public void OnPointerDown(PointerEventData eventData)
    {
        dragging = true;
        DragStarted.Dispatch();
        Dragged.Dispatch(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!dragging)
        {
            return;
        }
        Dragged.Dispatch(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!dragging)
        {
            return;
        }
        dragging = false;
        DragStopped.Dispatch();
    }

    void OnDisable()
    {
        // A panel hidden mid-drag still ends the drag, so listeners can release what they hold.
        if (dragging)
        {
            dragging = false;
            DragStopped.Dispatch();
        }
    }
}
