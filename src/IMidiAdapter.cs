/// <summary>
/// Converts a parameter between its own value, a MIDI controller value (0..127) and a 0..1
/// control position.
/// </summary>
public interface IMidiAdapter
{
    float MidiToValue(int midi);
    int ValueToMidi(float input);
    float ValueFrom01(float input01);
    float ValueTo01(float input);
}
