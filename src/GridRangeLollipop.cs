/*
 * A vertical handle that the user drags along a VerticalLayoutGroup area and that reports its
 * position as a value from 0 to 1. While the pointer is held down, Update moves the handle by the
 * mouse's vertical movement since the press. It keeps the handle inside the area's padded bounds
 * and raises Changed every frame. Setting Value, or a change in the area's height, marks the
 * handle dirty, and LateUpdate then moves it back to the position for that value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class GridRangeLollipop : MonoBehaviour,
    IPointerDownHandler,
    IPointerUpHandler
{
    public VerticalLayoutGroup scrollArea;
    public bool useOffset;
    
    [SerializeField]
    float value;
    int rangeCount;

    RectTransform rectTransform;
    RectTransform scrollRect;

    bool isDragging;
    Vector3 dragMouseStart;
    Vector2 dragStart;
    float top;
    float bottom;
    bool isDirty;
    float lastSizeDeltaY;
    /// <summary>
    /// One step of the range (span divided by rangeCount); the rest position moves down by one step
    /// when useOffset is set.
    /// </summary>
    float offset;

    public event Action<float> Changed;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        scrollRect = scrollArea.GetComponent<RectTransform>();
        
        // Goes through the setter so the value saved in the inspector positions the handle on the
        // first LateUpdate.
        Value = value;
    }
    
    void Update()
    {
        if (lastSizeDeltaY != scrollRect.sizeDelta.y)
            SetDirty();

        if (isDragging)
        {
            // Only the vertical mouse movement since the press is used, and it is added to the
            // handle's starting position.
            Vector3 dragMouseEnd = Input.mousePosition - dragMouseStart;
            Vector2 newPos = dragStart;
            newPos.y += dragMouseEnd.y;

            CalculateDimensions();
            newPos.y = Mathf.Clamp(newPos.y, bottom, top);
            
            rectTransform.anchoredPosition = newPos;
            // Bottom maps to 0 and top maps to 1; clamping above keeps the value inside that
            // range.
            value = Mathf.InverseLerp(bottom, top, newPos.y);

            Changed.Dispatch(value);
        }
    }

    void LateUpdate()
    {
        if (isDirty)
        {
            CalculateDimensions();
            lastSizeDeltaY = scrollRect.sizeDelta.y;
            Vector2 newPos = rectTransform.anchoredPosition;
            // For example, with top -10, bottom -290 and a value of 0.5, the handle is placed at
            // -150; if useOffset is set and rangeCount is 10, one step of 28 moves it to -178.
            newPos.y = bottom + (top - bottom) * value + (useOffset ? -offset : 0);
            rectTransform.anchoredPosition = newPos;
            isDirty = false;
        }
    }

    void SetDirty()
    {
        isDirty = true;
    }

    public float Value
    {
        get { return value; }
        set
        {
            this.value = value;
            SetDirty();
        }
    }

    public int RangeCount
    {
        set { this.rangeCount = value; }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        dragMouseStart = Input.mousePosition;
        dragStart = rectTransform.anchoredPosition;
        isDragging = true;
    }
    
    public void OnPointerUp(PointerEventData eventData)
    {
        isDragging = false;
    }

    void CalculateDimensions()
    {
        // Both bounds are measured from the area's own anchored y, with the padding keeping the
        // handle inside the padded area.
        top = scrollRect.anchoredPosition.y - scrollArea.padding.top;
        bottom = scrollRect.anchoredPosition.y - scrollRect.sizeDelta.y + scrollArea.padding.bottom;
        offset = (top - bottom) / rangeCount;
    }
}
