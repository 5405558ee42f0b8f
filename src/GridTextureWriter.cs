using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills a GridLayoutGroup with pooled grid buttons, one row per note and one column per grain
/// step, and gives each button its note, row color, start tick and length. Note range, meter, grain
/// and tonic changes only mark the view dirty. RenderLayout, overridden from GridNodeViewBase, runs
/// PreLayout and then LayoutGrid, which reads the inherited layout values and the cached note
/// range.
/// </summary>
public class GridTextureWriter : GridNodeViewBase
{
    public GameObject gridBtnPrefab;
    public GridColorConfig gridColorConfig;
    
    [Range(0f,1f)]
    public float gridColorMulti;

    private GridLayoutGroup grid;
    private LayoutElement layoutElement;
    private List<GridViewBtn> gridBtns;

    /// <summary>
    /// Cached from the latest note range callback, and LayoutGrid indexes it, so a range must have
    /// arrived before the first render.
    /// </summary>
    private List<int> noteRange;

    private void Awake()
    {
        layoutElement = GetComponent<LayoutElement>();
        grid = GetComponentInChildren<GridLayoutGroup>();

        gridBtns = new List<GridViewBtn>();
        GetComponentsInChildren(gridBtns);
    }

    private void OnEnable()
    {
        viewModel.noteRange.Bind(OnNoteRangeChanged);
        viewModel.meter.Bind(OnMeterChanged);
        viewModel.grain.Bind(OnGrainChanged);
        viewModel.tonic.Bind(OnTonicChanged);
    }

    private void OnDisable()
    {
        viewModel.noteRange.Unbind(OnNoteRangeChanged);
        viewModel.meter.Unbind(OnMeterChanged);
        viewModel.grain.Unbind(OnGrainChanged);
        viewModel.tonic.Unbind(OnTonicChanged);
    }

    protected override void RenderLayout()
    {
        // PreLayout runs first because LayoutGrid only reads the layout counts and sizes.
        PreLayout();
        LayoutGrid();
    }

    protected void OnNoteRangeChanged(List<int> noteRange)
    {
        this.noteRange = noteRange;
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

    private void OnTonicChanged(Notes notes)
    {
        SetDirty();
    }

    private void LayoutGrid()
    {
        // Fixing the count to xCount makes the buttons wrap into one row per note.
        grid.constraintCount = layout.xCount;
        grid.spacing = new Vector2(layout.spacingX, layout.spacingY);
        grid.cellSize = new Vector2(layout.sizeW, layout.sizeH);

        for (int i = 0; i < layout.yCount; i++)
        {
            // Row 0 takes the last note in the range, so yCount must not exceed noteRange.Count or
            // the index goes negative.
            int noteIndex = noteRange.Count - 1 - i;
            int midi = noteRange[noteIndex];
            bool isTonic = ToneManager.CovertMidiToNote(midi) == viewModel.tonic.Value;
            // The color is worked out once per row and shared by every button in it.
            Color midiColor = gridColorConfig.MidiToColor(midi, isTonic, gridColorMulti, viewModel.expertMode.Value);

            for (int ii = 0; ii < layout.xCount; ii++)
            {
                // Row-major index: with xCount 4, row 2 column 1 is button 9.
                int index = i * layout.xCount + ii;
                // The index grows by one per step, so at most one spawn is needed and Add puts the
                // new button exactly at index.
                if (index >= gridBtns.Count) // Spawn new grid buttons
                {
                    SpawnGridBtn();
                }

                gridBtns[index].note = midi;
                gridBtns[index].Color = midiColor;
                // Each column starts one grain later: with grainTicks 24, column 3 starts at tick
                // 72.
                gridBtns[index].tick = ii * layout.grainTicks;
                gridBtns[index].length = layout.grainTicks;
            }
        }

        // Runs backward because KillGridBtn removes from gridBtns, releasing every button past
        // yCount * xCount.
        for (int i = gridBtns.Count - 1; i > layout.yCount * layout.xCount - 1; i--)
        {
            KillGridBtn(gridBtns[i]);
        }
    }

    private void SpawnGridBtn()
    {
        GridViewBtn newGridBtn = PoolManager.SpawnObject(gridBtnPrefab).GetComponent<GridViewBtn>();
        newGridBtn.GetComponent<RectTransform>().SetParent(grid.GetComponent<RectTransform>(), false);
        gridBtns.Add(newGridBtn);
    }

    private void KillGridBtn(GridViewBtn btn)
    {
        gridBtns.Remove(btn);
        PoolManager.ReleaseObject(btn.gameObject);
    }
}
