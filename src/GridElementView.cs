/*
 * Draws one grid of notes and turns pointer input on it into note edits on a shared view model.
 * Any bound view-model change only marks the view dirty, and the base class later calls
 * RenderLayout once per frame. RenderLayout recomputes the layout values, sizes the grid and its
 * tiled background, and places pooled note buttons and out-of-bounds markers. A press on empty
 * grid adds a note one grain long. Dragging the grid stretches the most recently added note.
 * Clicking a note of the already selected node deletes it, and dragging a note button resizes that
 * note.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class GridElementView : GridNodeViewBase,
    	IPointerDownHandler,
    	IDragHandler
{	
	public GameObject gridBtnPrefab;
    public GameObject gridNotePrefab;
    public GameObject gridNoteOutOfBoundsPrefab;
  	public Color defaultColor;
   
   	public RectTransform grid;
  	public Transform outOfBoundsHigh;
  	public Transform outOfBoundsLow;

  	/// <summary>
  	/// Receives the grid's total size as its minimum size, so the surrounding layout group makes
  	/// room for the whole grid.
  	/// </summary>
  	LayoutElement layoutElement;
    /// <summary>
    /// Filled once in Awake from existing children and not read again in the code shown here.
    /// </summary>
    List<GridViewBtn> gridBtns;
    /// <summary>
    /// Pool of live note buttons, reused in order on each layout; entries past the current note
    /// count are released.
    /// </summary>
    List<GridNoteBtn> noteBtns;
    /// <summary>
    /// One pool shared by the high and low out-of-bounds rows; LayoutOutofBoundsNotes decides which
    /// row each item belongs to on every pass.
    /// </summary>
    List<RectTransform> outOfBoundsItems;
   
    RawImage rawImage;
    /// <summary>
    /// Pixel size of the background texture, used to scale its UV rect so the pattern keeps a fixed
    /// pixel size whatever the grid size.
    /// </summary>
    float textureW;
    float textureH;

   	GridNodeOutline outline;

    /// <summary>
    /// Cached by LayoutNotes and read by OnPointerDown to map a clicked row back to a pitch, so
    /// clicks only work after the first layout has run.
    /// </summary>
    List<int> noteRange;
  	List<Note> noteList;

  	void Awake() 
    {
    	// Needs a LayoutElement on this object and a RawImage with a texture on grid; a missing
    	// one throws here.
    	layoutElement = GetComponent<LayoutElement>();
    	rawImage = grid.GetComponent<RawImage>();

    	textureW = rawImage.texture.width;
    	textureH = rawImage.texture.height;

		gridBtns = new List<GridViewBtn>();
        noteBtns = new List<GridNoteBtn>();
        outOfBoundsItems = new List<RectTransform>();
		GetComponentsInChildren(gridBtns);
  	}
  
  	void OnEnable()
  	{
  		// Each binding is undone in OnDisable with the same method, so a disabled view leaves no
  		// handlers behind on the shared model.
  		viewModel.noteRange.Bind(OnNoteRangeChanged);
        viewModel.noteList.Bind(OnNoteListChanged);
        viewModel.noteOutOfBoundsListHigh.Bind(OnNoteOutOfBoundsListChanged);
       	
        viewModel.selected.Bind(OnSelectedChanged);
       	viewModel.selectedNodeGlobal.Bind(OnSelectedGlobalChanged);

		viewModel.meter.Bind(OnMeterChanged);
		viewModel.grain.Bind(OnGrainChanged);
  	}

  	void OnDisable()
  	{
    	viewModel.noteRange.Unbind(OnNoteRangeChanged);
        viewModel.noteList.Unbind(OnNoteListChanged);
        viewModel.noteOutOfBoundsListHigh.Unbind(OnNoteOutOfBoundsListChanged);
        
        viewModel.selected.Unbind(OnSelectedChanged);
       	viewModel.selectedNodeGlobal.Unbind(OnSelectedGlobalChanged);

		viewModel.meter.Unbind(OnMeterChanged);
		viewModel.grain.Unbind(OnGrainChanged);
  	}

    // VIEW LOGIC

    protected void OnNoteRangeChanged(List<int> noteRange)
    {
      	SetDirty();
  	}

    protected void OnNoteListChanged(List<Note> noteList)
    {
     	SetDirty();
    }

    protected void OnNoteOutOfBoundsListChanged(List<Note> outOfBoundsList)
    {
    	SetDirty();
    }

	protected void OnMeterChanged(float meter)
	{
		SetDirty();
	}

	protected void OnGrainChanged(float grain)
	{
		SetDirty();
	}

    protected void OnSelectedChanged(bool isSelected)
    {
		SetDirty();
	}

    void OnSelectedGlobalChanged(Node node)
    {
        SetDirty();
    }

	/// <summary>
	/// The grid takes the color of the globally selected node only while this grid is focused;
	/// otherwise it uses defaultColor.
	/// </summary>
	Color GetColor()
	{
		if (viewModel.focused.Value && viewModel.selectedNodeGlobal.Value != null)
			return viewModel.selectedNodeGlobal.Value.instance.Color;
		return defaultColor;
	}

  	// LAYOUT LOGIC

    protected override void RenderLayout()
   	{
    	// PreLayout must run first, because every helper below reads the layout values it fills
    	// in.
    	PreLayout();
     	LayoutDimesions();
     	LayoutNotes();
       	LayoutOutofBoundsNotes();
  	}

	void LayoutDimesions()
	{
 		// For example, with sizeW 23 and spacingX 2, four cells give 4 * 25 - 2 = 98 pixels, with
 		// no gap after the last cell.
 		float width = UnitsToWidth(layout.xCount);
   		layoutElement.minWidth = width;
     
     	float height = UnitsToHeight(layout.yCount);
     	layoutElement.minHeight = height;
    	
      	// A UV width above 1 makes the texture repeat when its wrap mode allows it. For example, a
      	// 98-pixel-wide grid with a 49-pixel texture gets a UV width of 2, so two copies are
      	// drawn.
      	float bgWidth = width / textureW;
     	float bgHeight = height / textureH;

   		Vector2 size = rawImage.rectTransform.sizeDelta;
   		size.x = width;
   		size.y = height;
   		rawImage.rectTransform.sizeDelta = size;
   		
     	Rect newRect = rawImage.uvRect;
     	newRect.width = bgWidth;
     	newRect.height = bgHeight;
     	rawImage.uvRect = newRect;
   	}

   	void LayoutNotes()
  	{
  		noteRange = viewModel.noteRange.Value;
  		noteList = viewModel.noteList.Value;

	   	// The background color is set here, so a change of color is only shown on the next layout
	   	// pass.
	   	rawImage.color = GetColor();

		int btnCount = 0;

     	// position notes
     	for (int i = 0; i < noteList.Count; i++) 
       	{			
	    	Note note = noteList[i];

      		// reuse existing button objects (if possible)
			if (btnCount >= noteBtns.Count) 
			    SpawnNoteBtn();

			// Buttons are reused by position, not matched to notes, so one button can show a
			// different note after each layout.
			GridNoteBtn noteBtn = noteBtns[btnCount];
            noteBtn.Data = note;
			int j = viewModel.NoteToYIndex(note.midi);
            
            RectTransform noteObj = noteBtn.GetComponent<RectTransform>();
            // A note counts as active when it belongs to the globally selected node; active notes
            // are brought to the front below.
            noteBtn.Active = noteBtn.Data.node == viewModel.selectedNodeGlobal.Value;
			float x = TicksToPixels(noteList[i].start);
	     	float y = UnitsToY(j);
			noteObj.anchoredPosition = new Vector2(x, y);
	     
	     	int sizeW = CalcNotePixelLength(noteList[i].length);
			// Every note is one row tall; only its width depends on its length.
			noteObj.sizeDelta = new Vector2(sizeW, layout.sizeH);

			btnCount++;
     	}

        // clean up unused buttons
		float lastIndex = btnCount - 1;
        // Runs from the end backwards because KillNoteBtn removes the button from noteBtns while
        // the loop is still running.
        for (int i = noteBtns.Count - 1; i > lastIndex; i--) 
            KillNoteBtn(noteBtns[i]);

        // sort order
        for(int i = 0; i < noteBtns.Count; i++)
        {
            // Moving active buttons to the last sibling index draws them above the other notes, so
            // overlapping notes of the selected node stay visible and clickable.
            if (noteBtns[i].Active)
                noteBtns[i].GetComponent<RectTransform>().SetAsLastSibling();
        }
   }

   void LayoutOutofBoundsNotes()
   {
   		int itemIndex = 0;
   		// The returned index carries on into the low row, so high items take the first pool slots
   		// and low items take the slots after them.
   		itemIndex = LayoutOutofBoundsNotesHelper(viewModel.noteOutOfBoundsListHigh.Value, outOfBoundsHigh.GetComponent<RectTransform>(), itemIndex);
   		itemIndex = LayoutOutofBoundsNotesHelper(viewModel.noteOutOfBoundsListLow.Value, outOfBoundsLow.GetComponent<RectTransform>(), itemIndex);

        // clean up unused items
        for (int i = outOfBoundsItems.Count - 1; i >= itemIndex; i--) 
            KillOutOfBoundsBtn(outOfBoundsItems[i]);
   }

   /// <summary>
   /// Places one item per note in the given row, starting at itemIndex in the shared pool, and
   /// returns the next free index.
   /// </summary>
   int LayoutOutofBoundsNotesHelper(List<Note> outOfBoundsList, RectTransform parent, int itemIndex)
   {
   		for(int i = 0; i < outOfBoundsList.Count; i++)
   		{
   			Note note = outOfBoundsList[i];

   			RectTransform item = GetOutOfBoundsItem(itemIndex);
   			// Items are reparented on every pass, because a pooled item can move between the high
   			// and low rows from one layout to the next.
   			item.parent = parent;

            // position
   			float x = TicksToPixels(note.start);
   			// Out-of-bounds markers ignore pitch: each one sits at the top of its row and takes
   			// the row's full height.
   			float y = 0f;
			item.anchoredPosition = new Vector2(x, y);
	     	
	     	// size
	     	int sizeW = CalcNotePixelLength(note.length);
			item.sizeDelta = new Vector2(sizeW, parent.sizeDelta.y);
   			
   			itemIndex += 1;
   		}

   		return itemIndex;
   	}

   	// CLICKING AND DRAGGING

    void OnGridTriggered(int note, int tick, int length)
    {
        viewModel.AddNote(note, tick, length);
    }

    void OnNoteBtnTriggered(GridNoteBtn btn)
    {
        // The node is read before DeleteNote runs, and the selection call then uses that stored
        // value.
        var prevNode = btn.Data.node;
        // A first click on a note of another node only selects that node; a second click, once the
        // node is selected, deletes the note.
        if (viewModel.selectedNode.Value == btn.Data.node)
            viewModel.DeleteNote(btn.Data);
        viewModel.SetSelectedNode(prevNode, false);
    }

    // NOTE LAYOUT HELPERS

    void SpawnNoteBtn()
    {
        GridNoteBtn btn = PoolManager.SpawnObject(gridNotePrefab).GetComponent<GridNoteBtn>();
        // Passing false keeps the prefab's local layout values instead of adjusting them to keep
        // its world position under the grid.
        btn.GetComponent<RectTransform>().SetParent(grid, false);
        // Every spawn adds both handlers again; KillNoteBtn removes them, so a reused button never
        // calls a handler twice.
        btn.Triggered += OnNoteBtnTriggered;
        btn.Modified += ChangeNoteLength;
        noteBtns.Add(btn);
    }

    RectTransform GetOutOfBoundsItem(int index)
    {
        // The pool grows only by one item at the end, so index is never more than
        // outOfBoundsItems.Count when this is called.
        if (index < outOfBoundsItems.Count)
            return outOfBoundsItems[index];

        GameObject prefab = gridNoteOutOfBoundsPrefab;
        RectTransform itemObj = PoolManager.SpawnObject(prefab).GetComponent<RectTransform>();
        outOfBoundsItems.Add(itemObj);
        return itemObj;
    }

    // NOTE EDITING

    void ChangeNewNoteLength(float offsetX)
    {
    	// Nothing happens when no note has been added yet.
    	Note note = viewModel.MostRecentNote;
        if (note == null)
            return;
     	// The length runs from the note's start to the pointer. For example, a pointer at 60 px
     	// with 10 ticks per pixel is tick 600, and a start of 480 gives a length of 120.
     	int tick = PixelsToTick(offsetX) - note.start;
     	// Since tick is an int, this calls the int overload, which applies snapping and updates
     	// the model.
     	ChangeNoteLength(note, tick);
    }

   	public void OnPointerDown(PointerEventData eventData)
    {
       	Vector2 localPosition = Vector2.zero;
        // The pointer is converted into the grid's local space, the same space in which the notes
        // are placed.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(grid, eventData.position, eventData.pressEventCamera, out localPosition);

		int tick = PixelsToTick(localPosition.x);
		int yIndex = YToUnits(localPosition.y);

		// Presses left of the grid or past the last tick of the meter are ignored.
		if (tick < 0 || tick >= layout.meterTicks)
		    return;

		if (yIndex < 0 || yIndex >= layout.yCount)
		    return;

		// Row 0 is the top of the grid and maps to the last entry of noteRange. For example, with
		// 12 pitches, row 0 reads index 11 and row 11 reads index 0.
		int note = noteRange[noteRange.Count - 1 - yIndex];

       	if (viewModel.snapping.Value)
       		tick = Mathf.FloorToInt((float)tick / (float)layout.grainTicks) * layout.grainTicks;

    	// A new note is always one grain long, whether snapping is on or not.
    	int length = layout.grainTicks;

     	OnGridTriggered(note, tick, length);
	}

   	public void OnDrag(PointerEventData eventData)
    {
        // ignore if dragging a indicator button
        if (eventData.selectedObject != null && eventData.selectedObject.GetComponent<GridNodeIndicatorBtn>() != null)
            return;

       Vector2 localPosition = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(grid, eventData.position, eventData.pressEventCamera, out localPosition);

      	// A drag on the grid always changes the most recently added note, not the note under the
      	// pointer.
      	ChangeNewNoteLength(localPosition.x);
   	}

   	/// <summary>
   	/// Used as the handler for GridNoteBtn.Modified; offsetX is the pointer's x inside the note
   	/// button and becomes the new length in ticks.
   	/// </summary>
   	void ChangeNoteLength(Note note, float offsetX)
   	{
    	int tick = PixelsToTick(offsetX);
     	ChangeNoteLength(note, tick);
   	}

    int CalcNotePixelLength(int tickLength)
    {
        // The note pad is taken off so neighbouring notes keep a gap. For example, 120 ticks at 10
        // ticks per pixel give 12 - 2 = 10 pixels.
        return Mathf.RoundToInt(TicksToPixels(tickLength) - NOTE_PAD_X);
    }

   	void ChangeNoteLength(Note note, int length)
   	{
        // snap to grain size
       	if (viewModel.snapping.Value)
       		length = Mathf.CeilToInt((float)length / (float)layout.grainTicks) * layout.grainTicks;

        viewModel.ModifyNote(note, length);
     	// Editing a note also selects the node it belongs to.
     	viewModel.SetSelectedNode(note.node, false);
   	}

    void KillNoteBtn(GridNoteBtn btn)
    {
        // Both handlers are removed, since SpawnNoteBtn adds them again on reuse.
        btn.Triggered -= OnNoteBtnTriggered;
        btn.Modified -= ChangeNoteLength;
        noteBtns.Remove(btn);
        PoolManager.ReleaseObject(btn.gameObject); 
    }

    void KillOutOfBoundsBtn(RectTransform item)
    {
        outOfBoundsItems.Remove(item);
        PoolManager.ReleaseObject(item.gameObject); 
    }
}
