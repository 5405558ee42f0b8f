/*
 * Treats values as decibels clamped to -80..0 and positions as linear gain. ValueTo01 gives
 * 10^(dB/20), and ValueFrom01 reverses it with gain floored at 0.0001. For example, -6 dB gives
 * about 0.5, which is MIDI 64.
 */
using UnityEngine;

public class LogUnitySliderAdapter : IMidiAdapter
{
    public float MidiToValue(int midi)
    {
        float input = AdapterUtils.MidiToValue(midi, 0, 1);
        return ValueFrom01(input);
    }

    public int ValueToMidi(float input)
    {
        return AdapterUtils.ValueToMidi(ValueTo01(input), 0, 1);
    }

    public float ValueTo01(float input)
    {
        input = Mathf.Clamp(input, -80, 0);
        return Mathf.Pow(10, (input / 20));
    }

    public float ValueFrom01(float input01)
    {
        input01 = Mathf.Clamp(input01, 0.0001f, 1);
        return Mathf.Log10(input01) * 20;
    }
}
