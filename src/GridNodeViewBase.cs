/*
 * Holds the layout values and the conversions shared by grid views: positions are kept in ticks
 * and rows, while the UI works in pixels. Bound changes call SetDirty, and LateUpdate then runs
 * RenderLayout once, so many changes in one frame cost only one layout. A change to the static
 * canvas height makes every view redraw, because each one compares it with the height it last
 * used.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class LayoutValues
{
    public int xCount;
    public int yCount;
    public float spacingX;
    public float spacingY;
    public float sizeW;
    public float sizeH;
    // note length
    public float meter;
    public float grain;
    // length in ticks
    public int meterTicks;
    public int grainTicks;
}

// shared functionality between grid and note indicator
// renders layout based on view model
public class GridNodeViewBase : MonoBehaviour
{
    /// <summary>
    /// At 10 ticks per pixel, 120 ticks take 12 pixels; this is a field, not a constant, so each
    /// instance can set its own scale.
    /// </summary>
    public float TICKS_PER_PIXEL = 10;
    public const float WIDTH_SIXTEENTH = 25;
    /// <summary>
    /// Static, so one assignment affects every grid view; Update sees the change and PreLayout
    /// records the new value.
    /// </summary>
    public static float gridCanvasHeight = 290f;
    public const float NOTE_PAD_X = 2;

    public GridElementPModel viewModel;
    
    protected LayoutValues layout = new LayoutValues();
    float lastGridCanvasHeight = 290f;
   
    bool dirty;

    protected void Update()
    {
      if (lastGridCanvasHeight != gridCanvasHeight)
        SetDirty();
    }
    
    protected void LateUpdate()
    {
       if (dirty)
       {
            RenderLayout();
            dirty = false;
       } 
    }

    protected virtual void RenderLayout()
    {
        PreLayout();
    }

    protected void PreLayout()
    {
        layout.meter = viewModel.meter.Value;
        layout.grain = viewModel.grain.Value;

        layout.meterTicks = Metronome.MeterToTicks(layout.meter);
        // The number of ticks in one cell is the meter's tick count split by the grain, rounded to
        // a whole tick.
        layout.grainTicks = Mathf.RoundToInt(layout.meterTicks / layout.grain);

        layout.xCount = Mathf.RoundToInt(layout.grain);
        layout.yCount = viewModel.noteRange.Value.Count;

        layout.spacingX = NOTE_PAD_X;

        // About 40 pixels of the canvas are held back, and the rest is split evenly between rows.
        // For example, a height of 290 and 12 rows give floor(250 / 12) = 20.
        float areaHeight = Mathf.Floor((gridCanvasHeight - 10 - 10 - 20) / layout.yCount);

        // The row gap is about a tenth of the row height but never below 1, except in expert mode,
        // where rows touch. The example above gives a gap of 2 and a note height of 18.
        layout.spacingY = Mathf.Round(areaHeight * 0.1f);
        layout.spacingY = Mathf.Max(layout.spacingY, 1);
        
        if (viewModel.expertMode.Value)
            layout.spacingY = 0;

        lastGridCanvasHeight = gridCanvasHeight;

        layout.sizeW = TicksToPixels(layout.grainTicks) - NOTE_PAD_X;
        layout.sizeH = Mathf.Round(areaHeight - layout.spacingY);
    }

    // state is stored in ticks, UI operates in pixels
    // conversion functions
    protected float TicksToPixels(int tick)
    {
        return (float)tick / TICKS_PER_PIXEL;
    }

    protected int PixelsToTick(float pixel)
    {
        return (int)Mathf.RoundToInt(pixel * TICKS_PER_PIXEL);
    }

    /// <summary>
    /// Rows grow downwards from the top, so row j sits at a negative y. For example, with a note
    /// height of 18 and a gap of 2, row 3 is at -60.
    /// </summary>
    protected float UnitsToY(int j)
    {
        return -(j * layout.sizeH + j * layout.spacingY);
    }

    protected float UnitsToWidth(int i)
    {
        return layout.sizeW * i + layout.spacingX * i - layout.spacingX;
    }

    protected float UnitsToHeight(int j)
    {
        return j * layout.sizeH + j * layout.spacingY - layout.spacingY;
    }

    protected int YToUnits(float y)
    {
        // Reverses UnitsToY, with the gap below a row counted as part of that row. For example, y
        // = -45 with a pitch of 20 gives floor(2.25) = 2.
        return (int) Mathf.FloorToInt(-y / (layout.sizeH + layout.spacingY));
    }

    protected void SetDirty()
    {
        dirty = true;
    }
}
