/*
 * Linear adapter centered on zero, where MIDI 0–127 and 0–1 positions span -range/2 to range/2.
 * For example, with range 24, MIDI 0 gives -12 and MIDI 127 gives 12. A value of 0 maps back to
 * MIDI 64, since 63.5 rounds to even.
 */
using UnityEngine;

public class JustifiedAdapater : IMidiAdapter
{
    private readonly MidiMapping mapping;

    public JustifiedAdapater(MidiMapping mapping)
    {
        this.mapping = mapping;
    }

    public float MidiToValue(int midi)
    {
        return AdapterUtils.MidiToValue(midi, mapping.range / -2f, mapping.range / 2f);
    }

    public int ValueToMidi(float input)
    {
        return AdapterUtils.ValueToMidi(input, mapping.range / -2f, mapping.range / 2f);
    }

    public float ValueFrom01(float input01)
    {
        return AdapterUtils.ValueFrom01(input01, mapping.range / -2f, mapping.range / 2f);
    }

    public float ValueTo01(float input)
    {
        return AdapterUtils.ValueTo01(input, mapping.range / -2f, mapping.range / 2f);
    }
}
