/*
 * Maps MIDI and 0–1 positions onto offset..offset+range along an inverted base-4 log curve. The
 * curve stays low for most of the travel and climbs steeply near the top; for example, an input of
 * 0.5 gives about 0.14 of range above offset. denom makes 0 land exactly on offset, and an input
 * of 1 is handled apart because its log would be of 0.
 */
using UnityEngine;

public class LogInverseAdapter : IMidiAdapter
{
    private const float BASE = 4;
    private const float MIN = 0.007f;
    private const float MAX = 1.0f;

    private readonly float denom;
    private MidiMapping mapping;

    public LogInverseAdapter(MidiMapping mapping)
    {
        this.mapping = mapping;

        denom = Mathf.Log(MAX / MIN, BASE);
    }

    public float MidiToValue(int midi)
    {
        return ValueFrom01(midi / 127f);
    }

    public int ValueToMidi(float input)
    {
        return Mathf.Clamp(Mathf.RoundToInt(ValueTo01(input) * 127f), 0, 127);
    }

    public float ValueFrom01(float input01)
    {
        float x = Mathf.Clamp01(input01);
        if (1.0f - x <= 0)
        {
            return mapping.range + mapping.offset;
        }
        return (1.0f - Mathf.Log((1.0f - x) / MIN, BASE) / denom) * mapping.range + mapping.offset;
    }

    public float ValueTo01(float input)
    {
        float x = (input - mapping.offset) / mapping.range;
        return Mathf.Clamp01(1.0f - Mathf.Pow(BASE, (1.0f - x) * denom) * MIN);
    }
}
