/*
 * Converts between 7-bit MIDI values (0–127), a 0–1 position and a [min, max] range. Both MIDI
 * conversions go through the 0–1 form, and inputs are clamped so results stay in range. A
 * zero-width range maps to 0.
 */
using UnityEngine;

public class AdapterUtils
{
    public static float MidiToValue(int midi, float min, float max)
    {
        return ValueFrom01(midi / 127f, min, max);
    }

    public static int ValueToMidi(float input, float min, float max)
    {
        return Mathf.Clamp(Mathf.RoundToInt(ValueTo01(input, min, max) * 127f), 0, 127);
    }

    public static float ValueFrom01(float input01, float min, float max)
    {
        float delta = max - min;
        return Mathf.Clamp01(input01) * delta + min;
    }

    public static float ValueTo01(float input, float min, float max)
    {
        float delta = max - min;

        if (delta == 0)
        {
            return 0;
        }

        return Mathf.Clamp01((input - min) / delta);
    }
}
