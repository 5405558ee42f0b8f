/*
 * Keeps a thumb position and two MIDI axis values in step, both stored as 0..1 on each axis. A
 * drag turns the pointer's position inside the pad rect into a 0..1 value on each axis, moves the
 * thumb, and writes the value to each axis that has a MidiValue. When an axis changes elsewhere,
 * its Changed event updates the stored value and moves the thumb. Bind moves these subscriptions
 * to a new binding, and Bind(null) just drops them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// An XY pad bound to two MIDI values (an XYBinding, e.g. a synth's filter cutoff and resonance):
/// dragging the thumb sets both values from its position in the pad (0..1 on each axis), and a value
/// changed elsewhere moves the thumb.
/// </summary>
public class XYPanel : MonoBehaviour
{
    public RectTransform pad;
    public XYPanelThumb thumb;
    public TextMeshProUGUI title;
    public TextMeshProUGUI xAxisLabel;
    public TextMeshProUGUI yAxisLabel;

    XYBinding binding;
    Vector2 value;

    public XYPanelThumb Thumb => thumb;
    public XYBinding Binding => binding;
    public Vector2 Value => value;

    void Awake()
    {
        thumb.Dragged += OnThumbDragged;
    }

    void OnDestroy()
    {
        thumb.Dragged -= OnThumbDragged;
        // Removes the axis handlers, so the bound axes no longer call into a destroyed panel.
        Bind(null);
    }

    public void Bind(XYBinding newBinding)
    {
        if (binding != null)
        {
            binding.xAxis.Changed -= OnXChanged;
            binding.yAxis.Changed -= OnYChanged;
        }

        binding = newBinding;

        if (binding == null)
        {
            return;
        }

        if (title != null) title.text = binding.title;
        if (xAxisLabel != null) xAxisLabel.text = binding.xAxisLabel;
        if (yAxisLabel != null) yAxisLabel.text = binding.yAxisLabel;

        binding.xAxis.Changed += OnXChanged;
        binding.yAxis.Changed += OnYChanged;

        // An unbound MidiBinding reads -1; the thumb then rests at 0.
        value = new Vector2(Mathf.Clamp01(binding.xAxis.Value), Mathf.Clamp01(binding.yAxis.Value));
        PlaceThumb();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // Moves the thumb again from the stored value once the panel is active.
        PlaceThumb();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void OnThumbDragged(PointerEventData eventData)
    {
        if (pad == null || eventData == null)
        {
            return;
        }

        Vector2 local;
        // When the pointer cannot be mapped onto the pad's plane, the drag is ignored.
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(pad, eventData.position, eventData.pressEventCamera, out local))
        {
            return;
        }

        Rect rect = pad.rect;
        // Example: with a pad from -100 to 100 wide, a local x of 50 gives 0.75, and a local x of
        // 150 clamps to 1.
        value = new Vector2(
            Mathf.Clamp01(Mathf.InverseLerp(rect.xMin, rect.xMax, local.x)),
            Mathf.Clamp01(Mathf.InverseLerp(rect.yMin, rect.yMax, local.y)));
        PlaceThumb();

        if (binding != null)
        {
            // An axis without a MidiValue is not written, but the thumb still follows the drag.
            if (binding.xAxis.MidiValue != null) binding.xAxis.Value = value.x;
            if (binding.yAxis.MidiValue != null) binding.yAxis.Value = value.y;
        }
    }

    void OnXChanged(float x)
    {
        // Values outside 0..1, such as the -1 of an unbound axis, pin the thumb to the pad's edge.
        value.x = Mathf.Clamp01(x);
        PlaceThumb();
    }

    void OnYChanged(float y)
    {
        value.y = Mathf.Clamp01(y);
        PlaceThumb();
    }

    void PlaceThumb()
    {
        if (pad == null || thumb == null)
        {
            return;
        }

        Rect rect = pad.rect;
        var thumbRect = thumb.transform as RectTransform;
        // The reverse of the drag mapping: 0.75 across a -100..100 pad puts the thumb at 50.
        Vector2 pos = new Vector2(Mathf.Lerp(rect.xMin, rect.xMax, value.x), Mathf.Lerp(rect.yMin, rect.yMax, value.y));
        if (thumbRect != null)
        {
            // A thumb with a RectTransform is placed by anchoredPosition, and any other transform
            // by localPosition.
            thumbRect.anchoredPosition = pos;
        }
        else
        {
            thumb.transform.localPosition = pos;
        }
    }
}
