/*
 * Meter picker that mirrors the parent grid's meter into its value and a text label. A pick is
 * sent to the parent, and the picker collapses.
 */
using UnityEngine;
using MonsterLove.Data;

public class GridMeterPModel : GridTimePModel
{

    void Awake()
    {
        parent.meter.Bind(OnMeterChanged);
    }

    public override void SetValue(float meter)
    {
        parent.SetMeter(meter);
        SetExpanded(false);
    }

    void OnMeterChanged(float meter)
    {
        this.value.Value = meter;
        label.Value = GetLabel(meter);
    }

    /// <summary>
    /// Example: 1 gives "1/4x", 2 gives "1/2x" and 4 gives "1x". Any other value gives just "x".
    /// </summary>
    string GetLabel(float meter)
    {
        string label = string.Empty;
        if (meter == 1f)
        {
            label = "1/4";
        }
        else if (meter == 2f)
        {
            label = "1/2";
        }
        else if (meter == 4f)
        {
            label = "1";
        }

        label += "x";

        return label;
    }
}
