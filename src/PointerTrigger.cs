/*
 * Raises Triggered when the pointer is pressed on this UI element.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class PointerTrigger : MonoBehaviour, IPointerDownHandler {
    public event Action Triggered = delegate
    {
    };

    /// <summary>
    /// Fires on press, so a drag off the element still counts.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        Triggered.Dispatch();
    }
}
