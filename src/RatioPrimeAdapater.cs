/*
 * Linear adapter over 0..octaves, 4 by default, through AdapterUtils, with no mapping involved.
 * For example, MIDI 127 gives 4 and a value of 2 gives MIDI 64.
 */
using UnityEngine;

public class RatioPrimeAdapater : IMidiAdapter
{
    public float octaves = 4.0f;

    public float MidiToValue(int midi)
    {
        return AdapterUtils.MidiToValue(midi, 0, octaves);
    }

    public int ValueToMidi(float input)
    {
        return AdapterUtils.ValueToMidi(input, 0, octaves);
    }

    public float ValueFrom01(float input01)
    {
        return AdapterUtils.ValueFrom01(input01, 0, octaves);
    }

    public float ValueTo01(float input)
    {
        return AdapterUtils.ValueTo01(input, 0, octaves);
    }
}
