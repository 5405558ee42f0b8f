/*
 * Grid cell control that reports presses and horizontal drag positions to listeners through two
 * events, carrying note, tick and length values for them to read.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GridViewBtn : MonoBehaviour, IPointerDownHandler, IDragHandler {
    public event Action<GridViewBtn> Triggered;
    public event Action<float> Modified;

    public int note;
    public int tick;
    public int length;

    private Image image;
    private RectTransform rectTransform;

    void Awake() {
        rectTransform = GetComponent<RectTransform>();
        image = GetComponent<Image>();
    }

    void OnTriggered() {
    }
    
    public Color Color {
        set {
            image.color = value;
        }
    }

    public void OnPointerDown(PointerEventData eventData) {
        // Passes itself so one handler can serve many buttons.
        Triggered.Dispatch(this);
    }

    public void OnDrag(PointerEventData eventData) {
        Vector2 lp;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            rectTransform,
            eventData.position,
            eventData.pressEventCamera,
            out lp
        );
        // Only x in this button's local rect space is sent, so vertical movement is ignored.
        Modified.Dispatch(lp.x);
    }
}
