/*
 * Drives AudioMixer parameters for a delay effect. Each mapping becomes a MidiValue named after
 * its destination, and that name is used directly as the exposed mixer parameter. A separate
 * delay-time value can follow the metronome. Values reach the mixer only when Dispatch is called.
 * Serialization keys plain values by mapping name and stores the time value as a nested dictionary
 * under "time".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

internal class FXDelayMap : MonoBehaviour, IModuleMapping, ISerializable
{

    public AudioMixer audioMixer;
    public FXDelayTimeValue timeValue;
    public List<MidiMapping> mappings;

    private List<MidiValue> values;

    private string instrumentID;
    private int channel;

    private void Awake()
    {
        values = new List<MidiValue>();
    }

    /// <summary>
    /// Rebuilds the value list from mappings on every call and resets each value to 0. Awake must
    /// have run first to create the list.
    /// </summary>
    public void Setup(string instrumentID, int channel)
    {
        this.instrumentID = string.Empty;
        this.channel = 0;

        values.Clear();

        for (int i = 0; i < mappings.Count; i++)
        {
            MidiMapping mapping = mappings[i];
            mapping.adapter = new DefaultAdapter(mapping);
            values.Add(CreateMidiValue(mapping));
        }

        // The time value is not in values, so Dispatch writes it separately under this name.
        timeValue.name = ResolveName(timeValue.mapping.destination);
    }

    public void TearDown()
    {

    }

    public void Dispatch()
    {
        for (int i = 0; i < values.Count; i++)
        {
            MidiValue value = values[i];
            // Values pass to the mixer unconverted, in whatever units the mapping holds.
            audioMixer.SetFloat(value.name, value.Value);
        }

        audioMixer.SetFloat(timeValue.name, timeValue.Time);
    }

    private MidiValue CreateMidiValue(MidiMapping mapping)
    {
        return new MidiValue
        {
            mapping = mapping,
            name = ResolveName(mapping.destination),
            Value = 0f
        };
    }

    private string ResolveName(string name)
    {
        return name;
    }

    public List<MidiValue> ValueList
    {
        get { return values; }
    }

    public object Serialize()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        for (int i = 0; i < ValueList.Count; i++)
        {
            data.Add(ValueList[i].mapping.name, ValueList[i].Value);
        }

        data.Add("time", timeValue.Serialize());

        return data;
    }

    public void Deserialize(object data)
    {
        Dictionary<string, object> dict = (Dictionary<string, object>)data;

        // The "time" entry is required: if the key is not present this throws before any other
        // value is restored. Mapping names that are not present are skipped.
        timeValue.Deserialize(dict["time"]);

        for (int d = 0; d < ValueList.Count; d++)
        {
            if (dict.ContainsKey(ValueList[d].mapping.name))
            {
                ValueList[d].Value = (float)dict[ValueList[d].mapping.name];
            }
        }
    }
}

/// <summary>
/// Delay time that is either the metronome's TimePerNote for note, scaled by 1000 and by dotkey,
/// when sync is set, or the stored Value otherwise. Assigning Time turns sync off.
/// </summary>
[Serializable]
public class FXDelayTimeValue : MidiValue, ISerializable
{
    public bool sync;
    public int note = 4;
    public int dotkey = 0;

    public float Time
    {
        get
        {
            if (sync)
            {
                float localTime = Singleton<Metronome>.Instance.TimePerNote(note) * 1000;

                // dotkey 1 multiplies by 1.5, 2 by 2/3 and 3 by 4/3. For example, a base of 500
                // gives 750, 333.3 and 666.7; any other dotkey leaves the base unchanged.
                switch (dotkey)
                {
                    case 1:
                        localTime = (localTime * 1.5f);
                        break;
                    case 2:
                        localTime = (localTime * 2 / 3);
                        break;
                    case 3:
                        localTime = (localTime * 2 / 3 * 2);
                        break;
                    default: break;
                }

                return localTime;
            }
            else
            {
                return Value;
            }
        }
        set
        {
            sync = false;
            Value = value;
        }
    }

    public object Serialize()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("sync", sync);
        data.Add("note", note);
        data.Add("dotkey", dotkey);
        data.Add("val", Value);
        return data;
    }

    public void Deserialize(object data)
    {
        // Each key must be present with exactly this boxed type (bool, int, int, float), or the
        // lookup or unboxing cast throws.
        Dictionary<string, object> dict = (Dictionary<string, object>)data;
        sync = (bool)dict["sync"];
        note = (int)dict["note"];
        dotkey = (int)dict["dotkey"];
        Value = (float)dict["val"];
    }
}
