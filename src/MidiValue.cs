using System;

/// <summary>
/// The current value of one module parameter. Every assignment raises Changed, so a value set
/// again is sent again.
/// </summary>
[Serializable]
public class MidiValue
{
    public string name;
    public MidiMapping mapping;
    public bool isWaveParam;
    public string waveID;

    public event Action<MidiValue> Changed;

    private float value;

    public float Value
    {
        get { return value; }
        set
        {
            this.value = value;
            Changed?.Invoke(this);
        }
    }
}
