/*
 * Represents one placed note on the grid and changes its color to show whether it is active.
 * During a drag it reports the pointer's local x through Modified on every drag event. A press and
 * release without any drag raises Triggered instead. GridElementView subscribes to both events and
 * turns them into edits of the note length, deleting the note or selecting its node.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class GridNoteBtn : MonoBehaviour,
    IPointerDownHandler,
    IInitializePotentialDragHandler,
    IBeginDragHandler,
    IDragHandler,
    IEndDragHandler,
    IPointerUpHandler
{
    public Color colorDefault;
    public Color colorActive;
    public Color colorSelected;

    Image image;
    Button button;
    RectTransform rectTransform;

    bool active;
    Note data;
    
    public bool Active
    {
        get { return active; }
        set
        {
            active = value;
            // The color is set directly, so Awake must have run before Active is assigned.
            image.color = active ? colorActive : colorDefault;
        }
    }

    public Note Data
    {
        get { return data; }
        set { data = value; }
    }
	    
    public event Action<GridNoteBtn> Triggered;
    public event Action<Note, float> Modified;

    Vector2 dragStartPos;
    
    bool handleMove;
    bool isDragging;
	
    void Awake()
    {
        button = GetComponent<Button>();
        image = GetComponent<Image>();
        rectTransform = GetComponent<RectTransform>();
    }

    void Update()
    {

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        
    }

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        Debug.Log("On Init Drag");
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
		Debug.Log("On Begin Drag");
		isDragging = true;

		dragStartPos = Vector2.zero;
		// The starting point of the drag is recorded in the button's own local space.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out dragStartPos);
    }    

    public void OnDrag(PointerEventData eventData)
    {
		Vector2 localPosition = Vector2.zero;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localPosition);

		// The x is measured in the button's local space, and the grid uses it as the new length of
		// the note in pixels.
		Modified.Invoke(data, localPosition.x);
    }    

    public void OnEndDrag(PointerEventData eventData)
    {
		Debug.Log("On End Drag");
		isDragging = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Unity's input module sends pointer-up before end-drag, so after a drag isDragging is
        // still true here and no click is raised.
        if (!isDragging)
            Triggered.Dispatch(this);
    }
}
