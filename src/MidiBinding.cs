/*
 * Wraps a MidiValue and republishes its changes through Changed as a float converted by the
 * mapping adapter.
 */
using UnityEngine;
using AudioHelm;

[System.Serializable]
public class MidiBinding
{
    public string id;


    private MidiValue midiValue;
    public MidiValue MidiValue
    {
        set
        {
            // Unhooks the previous value before hooking the new one, then fires Changed at once so
            // listeners get the current value.
            if (midiValue != null)
            {
                midiValue.Changed -= HandleDataChanged;
            }
            midiValue = value;
            midiValue.Changed += HandleDataChanged;
            HandleDataChanged(midiValue);
        }
        get
        {
            return midiValue;
        }
    }

    public event System.Action<float> Changed;

    private void HandleDataChanged(MidiValue midiValue)
    {
        Changed.Dispatch(Value);
    }

    public float Value
    {
        get
        {
            if (midiValue == null)
            {
                // -1 stands for no bound value.
                return -1;
            }
            return midiValue.mapping.adapter.ValueTo01(midiValue.Value);
        }
        set
        {
            midiValue.Value = midiValue.mapping.adapter.ValueFrom01(value);
        }
    }
}
