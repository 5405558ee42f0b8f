/*
 * While a drag that began on this object is in progress, registers the object with DrawManager as
 * an interactivity blocker, and removes it when the drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InteractivityBlocker : MonoBehaviour, IBeginDragHandler, IEndDragHandler {

    public void OnBeginDrag(PointerEventData eventData)
    {
        Main.GetManager<DrawManager>().AddInteractivityBlocker(this);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Main.GetManager<DrawManager>().RemoveInteractivityBlocker(this);
    }

    public void OnDisable()
    {
        // Removing the blocker on disable keeps a drag cut short by deactivation from leaving it
        // registered.
        OnEndDrag(null);
    }

    public void OnDestory()
    {
        OnEndDrag(null);
    }
}
