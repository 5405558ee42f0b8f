/*
 * Linear adapter that maps MIDI 0–127 and 0–1 positions onto 0..mapping.range through
 * AdapterUtils. Range is read on every call, so a later change to the mapping takes effect. For
 * example, with range 10, MIDI 64 gives about 5.04.
 */
using UnityEngine;

public class DefaultAdapter : IMidiAdapter
{
    private readonly MidiMapping mapping;

    public DefaultAdapter(MidiMapping mapping)
    {
        this.mapping = mapping;
    }

    public float MidiToValue(int midi)
    {
        return AdapterUtils.MidiToValue(midi, 0, mapping.range);
    }

    public int ValueToMidi(float input)
    {
        return AdapterUtils.ValueToMidi(input, 0, mapping.range);
    }

    public float ValueFrom01(float input01)
    {
        return AdapterUtils.ValueFrom01(input01, 0, mapping.range);
    }

    public float ValueTo01(float input)
    {
        return AdapterUtils.ValueTo01(input, 0, mapping.range);
    }
}
