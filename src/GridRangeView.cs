/*
 * Draws a vertical strip of colored items, one per note in the view model's full note range, plus
 * min and max handles for the chosen sub-range. Changes to the range, min, max or tonic only set a
 * dirty flag, so LateUpdate rebuilds at most once per frame however many changes arrive. Items
 * come from a pool warmed in Awake and are spawned or released to match the note count. Handle
 * drags are passed back to the view model as normalized values.
 */
using System;
using System.Collections.Generic;
using MonsterLove.Data;
using UnityEngine;
using UnityEngine.UI;

public class GridRangeView : MonoBehaviour
{
    public GameObject rangeItemPrefab;
    public GridColorConfig gridColorConfig;
    public ColorBrewerScale colorScaleDisabled;
    public GridRangeLollipop minHandle;
    public GridRangeLollipop maxHandle;

    [Range(0f,1f)]
    public float alpha = 0.8f;

    private GridRangePModel viewModel;
    private List<Image> rangeItems;
    private List<int> reveresedNotes;

    [InspectorButton("LayoutRange")]
    public bool debugLayoutRange;

    /// <summary>
    /// Set by every binding callback and cleared after LateUpdate has laid out the range.
    /// </summary>
    private bool dirty;

    private void Awake()
    {
        rangeItems = new List<Image>();
        // Picks up the Image items already placed in the hierarchy and destroys them below, so the
        // list starts empty and holds only pooled items.
        GetComponentsInChildren(rangeItems);

        // Pre-creates 60 items so the first layouts can reuse pooled objects.
        PoolManager.WarmPool(rangeItemPrefab, 60);

        for (int i = 0; i < rangeItems.Count; i++)
        {
            Destroy(rangeItems[i].gameObject);
        }

        rangeItems.Clear();
    }

    private void OnEnable()
    {
        viewModel = Main.GetView<GridRangePModel>();
        viewModel.noteRangeAll.Bind(OnNoteRangeChanged);
        viewModel.rangeMin.Bind(OnMinChanged);
        viewModel.rangeMax.Bind(OnMaxChanged);
        viewModel.tonic.Bind(OnTonicChanged);
        
        minHandle.Changed += OnMinHandleTriggered;
        maxHandle.Changed += OnMaxHandleTriggered;
    }

    private void OnDisable()
    {
        viewModel.noteRangeAll.Unbind(OnNoteRangeChanged);
        viewModel.rangeMin.Unbind(OnMinChanged);
        viewModel.rangeMax.Unbind(OnMaxChanged);
        viewModel.tonic.Unbind(OnTonicChanged);
        
        minHandle.Changed -= OnMinHandleTriggered;
        maxHandle.Changed -= OnMaxHandleTriggered;
    }

    private void LateUpdate()
    {
        if (dirty)
        {
            LayoutRange();
            dirty = false;
        }
    }

    private void OnNoteRangeChanged(List<int> noteRange)
    {
        SetDirty();
    }

    private void OnMinChanged(int midi)
    {
        SetDirty();
    }

    private void OnMaxChanged(int midi)
    {
        SetDirty();
    }

    private void OnTonicChanged(Notes note)
    {
        SetDirty();
    }

    private void LayoutRange()
    {
        List<int> noteRange = viewModel.noteRangeAll.Value;
        // Handles take 0..1 positions from MidiTo01, and RangeCount tells them how many notes the
        // strip spans.
        minHandle.Value = viewModel.MidiTo01(viewModel.rangeMin.Value);
        maxHandle.Value = viewModel.MidiTo01(viewModel.rangeMax.Value);
        minHandle.RangeCount = noteRange.Count;
        maxHandle.RangeCount = noteRange.Count;
        
        for (int i = 0; i < noteRange.Count; i++)
        {
            if (i >= rangeItems.Count) // Spawn new range items
            {
                SpawnRangeItem();
            }

            // Items fill top-down from the last note: with noteRange [60, 61, 62], item 0 gets 62
            // and item 2 gets 60.
            int midi = noteRange[noteRange.Count - 1 - i];
            bool isTonic = ToneManager.CovertMidiToNote(midi) == viewModel.tonic.Value;
            bool visible = viewModel.IsNoteVisible(midi);
            ColorBrewerScale colorScale = (visible ? gridColorConfig.colorScale : colorScaleDisabled);
            // Notes that are not visible use the disabled scale at half alpha, so the default 0.8
            // becomes 0.4.
            float colorAlpha = (visible ? alpha : alpha * 0.5f);
            
            rangeItems[i].color = gridColorConfig.MidiToColor(colorScale, midi, isTonic, colorAlpha, viewModel.expertMode.Value);
        }

        // Runs backward because KillRangeItem removes from rangeItems: with 12 items and 10 notes,
        // it releases index 11 and then 10.
        for (int i = rangeItems.Count - 1; i > noteRange.Count - 1; i--)
        {
            Image gridBtn = rangeItems[i];
            KillRangeItem(gridBtn);
        }
    }

    private void SetDirty()
    {
        dirty = true;
    }

    private void SpawnRangeItem()
    {
        Image newItem = PoolManager.SpawnObject(rangeItemPrefab).GetComponent<Image>();
        // Passing false keeps the prefab's local size and position under this rect rather than its
        // world placement.
        newItem.GetComponent<RectTransform>().SetParent(GetComponent<RectTransform>(), false);
        rangeItems.Add(newItem);
    }

    private void KillRangeItem(Image item)
    {
        rangeItems.Remove(item);
        PoolManager.ReleaseObject(item.gameObject);
    }

    private void OnMinHandleTriggered(float value)
    {
        viewModel.SetRangeMin(value);
    }

    private void OnMaxHandleTriggered(float value)
    {
        viewModel.SetRangeMax(value);
    }
}
