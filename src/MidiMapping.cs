using System;

/// <summary>
/// How one MIDI controller maps onto a module parameter. name and destination are format strings:
/// {0} is the instrument id, {1} the wave id. The adapter is chosen by the mapping's owner at
/// set-up.
/// </summary>
[Serializable]
public class MidiMapping
{
    public int controller;
    public string name;
    public string destination;
    public float range = 1f;
    public float offset;

    [NonSerialized]
    public IMidiAdapter adapter;
}
