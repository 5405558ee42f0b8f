/*
 * Keeps the parameter values of one Pd-hosted synth instrument in step across incoming MIDI
 * control changes, a Pd patch and outgoing MIDI controller messages. Awake builds one MidiValue
 * per mapping, or one per wave ID when the mapping name holds a {1} slot, and gives each mapping
 * an adapter chosen by controller number. Setup then renames the values with the instrument ID and
 * starts listening. A value's Changed handler forwards it to Pd or to the audio mixer. Data
 * messages from the patch only set a flag, which Update turns into one resend of all controller
 * values plus the current wave selection.
 */
using MonsterLove.StateMachine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Object = System.Object;

public class CX7Map : MonoBehaviour, IModuleMapping, ISerializable
{
    public enum WaveIDs
    {
        A = 26,
        B = 27,
        C = 28,
        D = 29,
        E = 30,
        F = 31
    }

    public AudioMixer audioMixer;
    public List<MidiMapping> mappings;
    public XYBinding filterBinding;

    /// <summary>
    /// Keyed by MIDI controller number. Add throws on a repeated controller, so each controller may
    /// appear in mappings only once.
    /// </summary>
    private Dictionary<int, MidiMapping> mappingLookup;
    /// <summary>
    /// Keyed by resolved value name. Rebuilt in Setup once the instrument ID is known; the objects
    /// themselves stay the same.
    /// </summary>
    private Dictionary<string, MidiValue> valuesLookup;
    private List<MidiValue> valuesList;
    public List<MidiValue> ValuesList { get { return valuesList; } }
    /// <summary>
    /// Current wave ID, one of the WaveIDs names. It selects which per-wave value incoming controls
    /// write and which per-wave values UpdateParams sends.
    /// </summary>
    public string wave = "A";

    private string pdInstrumentID;
    private string pdPatchDataSend;
    private int pdMidiChannel;

    // send updates
    private bool invalidated;

    void Awake()
    {
        mappingLookup = new Dictionary<int, MidiMapping>(mappings.Count);
        valuesLookup = new Dictionary<string, MidiValue>(mappings.Count * 6);
        valuesList = new List<MidiValue>(mappings.Count * 6);

        for (int i = 0; i < mappings.Count; i++)
        {
            mappingLookup.Add(mappings[i].controller, mappings[i]);

            // The adapter is chosen by controller number: 8 and 9 span -range/2..range/2, and
            // unlisted controllers get the linear 0..range DefaultAdapter.
            switch (mappings[i].controller)
            {
                case 6:
                    mappings[i].adapter = new LogUnitySliderAdapter();
                    break;
                case 7:
                case 10:
                case 11:
                    mappings[i].adapter = new DefaultAdapter(mappings[i]);
                    break;
                case 8:
                case 9:
                    mappings[i].adapter = new JustifiedAdapater(mappings[i]);
                    break;
                case 12:
                    mappings[i].adapter = new RatioPrimeAdapater();
                    break;
                case 62:
                case 63:
                    mappings[i].adapter = new LogInverseAdapter(mappings[i]);
                    break;
                default:
                    mappings[i].adapter = new DefaultAdapter(mappings[i]);
                    break;
            }

            var waveNames = Enum.GetNames(typeof(WaveIDs));
            // A name containing {1} is a per-wave template that yields one value per WaveIDs name,
            // so six values share this mapping and its controller. Here the {0} slot is still
            // null, so for example "{0}-{1}-cut" becomes "-A-cut".
            if (mappings[i].name.Contains("{1}"))
            {
                for (int wI = 0; wI < waveNames.Length; wI++)
                {
                    CreateMidiValue(ResolveName(mappings[i].name, waveNames[wI]), mappings[i], true, waveNames[wI]);
                }
            }
            else
            {
                CreateMidiValue(string.Format(mappings[i].name, pdInstrumentID), mappings[i], false, null);
            }
        }

        // Binding ids are matched against the names as they stand in Awake, and an unknown id
        // throws ArgumentException via FindMidiValue. The binding holds the MidiValue object
        // itself, so the rename in Setup does not detach it.
        AssignBinding(filterBinding.xAxis);
        AssignBinding(filterBinding.yAxis);
        AssignBinding(filterBinding.isEnabled);
    }

    private MidiValue CreateMidiValue(string name, MidiMapping mapping, bool isWaveParm, string waveID = null)
    {
        MidiValue mv = new MidiValue();
        mv.name = name;
        mv.mapping = mapping;
        mv.isWaveParam = isWaveParm;
        mv.waveID = waveID;
        mv.Value = 0f;

        // Two values whose resolved names are equal make Add throw, so mapping names must still
        // differ after formatting.
        valuesLookup.Add(mv.name, mv);
        ValuesList.Add(mv);

        mv.Changed += HandleMidiValueChanged;

        return mv;
    }

    private void HandleMidiValueChanged(MidiValue midiValue)
    {
        // The "send-fx-1" mapping drives an AudioMixer parameter, converting its stored 0–1 value
        // into adapter units. Every other value goes to a Pd receiver as its raw Value.
        if (midiValue.mapping.name == "send-fx-1")
        {
            float value = midiValue.mapping.adapter.ValueFrom01(midiValue.Value);
            Debug.LogFormat("Sending Send Fx 1 to {0}", value);
            audioMixer.SetFloat(ResolveDestination(midiValue.mapping.destination, midiValue.waveID), value);
        }
        else
        {
            // The resolved destination must start with a digit, because LibPdWrapper reads that
            // character as the channel that picks the patch instance.
            LibPdWrapper.SendFloat(ResolveDestination(midiValue.mapping.destination, midiValue.waveID), midiValue.Value);
        }
    }

    private void AssignBinding(MidiBinding binding)
    {
        MidiValue mv = FindMidiValue(binding.id);
        binding.MidiValue = mv;
    }

    /// <summary>
    /// Must run after Awake. It renames every value, subscribes to the patch data receiver and
    /// starts taking MIDI control input; TearDown removes these three hooks.
    /// </summary>
    public void Setup(string instrumentID, int channel)
    {
        this.pdInstrumentID = instrumentID;
        this.pdMidiChannel = channel;

        // Values were named in Awake before the instrument ID was known, so key them again now.
        valuesLookup.Clear();
        for (int i = 0; i < valuesList.Count; i++)
        {
            valuesList[i].name = ResolveName(valuesList[i].mapping.name, valuesList[i].waveID);
            valuesLookup.Add(valuesList[i].name, valuesList[i]);
        }

        // For example, instrument ID "2" with wave "A" gives "2-data"; the wave fills no slot in
        // this format.
        pdPatchDataSend = ResolveDestination("{0}-data", wave);
        LibPdWrapper.AddMessageListener(HandleLibPdMsg);
        LibPdWrapper.Subscribe(pdPatchDataSend);

        MidiUnity.ControlIn += ProcessControl;
    }

    /// <summary>
    /// Pushes every value out through HandleMidiValueChanged, whether or not it changed.
    /// </summary>
    public void Dispatch()
    {
        for (int i = 0; i < ValuesList.Count; i++)
        {
            HandleMidiValueChanged(ValuesList[i]);
        }
    }

    private void HandleLibPdMsg(string recv, string msg, object[] args)
    {
        // Only messages on this instance's data receiver are handled. For "add2", args[0] must be
        // an existing value name and args[1] a boxed float, or the lookup or cast throws.
        if (recv != pdPatchDataSend)
        {
            return;
        }

        if (msg == "add2")
        {
            string key = (string)args[0];
            valuesLookup[key].Value = (float)args[1];
            // The flag coalesces any number of messages into a single UpdateParams call on the
            // next Update.
            Invalidate();
        }
    }

    void Update()
    {
        if (invalidated)
        {
            invalidated = false;
            UpdateParams();
        }
    }

    private void UpdateParams()
    {
        for (int i = 0; i < ValuesList.Count; i++)
        {
            MidiValue value = ValuesList[i];

            // Per-wave values go out only for the current wave, so each shared controller is sent
            // once per pass.
            if (!value.isWaveParam || value.waveID.Equals(wave))
            {
                MidiUnity.SendControl(0, value.mapping.controller, value.mapping.adapter.ValueToMidi(value.Value));
            }
        }

        // Enum.Parse throws if wave is not a WaveIDs name.
        var waveId = Enum.Parse(typeof(WaveIDs), wave);

        // encodes wave ID as CC op1 on(a) CC 26, op1 on(b) CC 27, op1 on(c) CC 28, op1 on(d) CC 29, op1 on(e) CC 30, op1 on(f) CC 31
        for (int controller = 26; controller < 32; controller++)
        {
            // With wave "C", controller 28 gets 127, and 26, 27, 29, 30 and 31 get 0.
            if (controller == (int)waveId)
            {
                MidiUnity.SendControl(0, controller, 127);
            }
            else
            {
                MidiUnity.SendControl(0, controller, 0);
            }
        }
    }

    public void ProcessControl(ControlArgs controlArgs)
    {
        Debug.Log(controlArgs.channel + " set channel " + pdMidiChannel);
        if (controlArgs.channel != pdMidiChannel)
        {
            return;
        }

        // Controllers 26–31 select a wave and do not set a value. For example, control 28 sets
        // wave to "C" and bangs the "<instrument ID>-save" receiver; the control's value is
        // ignored.
        if (controlArgs.control >= 26 && controlArgs.control <= 31)
        {
            wave = Enum.GetName(typeof(WaveIDs), controlArgs.control);
            LibPdWrapper.SendBang(ResolveDestination("{0}-save", wave));
            return;
        }

        if (!mappingLookup.ContainsKey(controlArgs.control))
        {
            return;
        }

        MidiMapping mapping = mappingLookup[controlArgs.control];

        // For per-wave mappings this writes the current wave's value; for other mappings
        // ResolveName has no {1} slot to fill.
        valuesLookup[ResolveName(mapping.name, wave)].Value = mapping.adapter.MidiToValue(controlArgs.value);
    }

    public MidiValue FindMidiValue(string name)
    {
        if (!valuesLookup.ContainsKey(name))
        {
            throw new ArgumentException("No value is mapped to the name " + name);
        }

        return valuesLookup[name];
    }

    private string ResolveName(string name, string waveID)
    {
        // {0} takes the instrument ID and {1} the wave ID; a null argument formats as an empty
        // string.
        return string.Format(name, pdInstrumentID, waveID);
    }

    private string ResolveDestination(string destination, string wave)
    {
        return string.Format(destination, pdInstrumentID, wave);
    }

    /// <summary>
    /// Values are stored by resolved name, so saved data is tied to the instrument ID in use at
    /// save time.
    /// </summary>
    public object Serialize()
    {
        Hashtable ht = new Hashtable(ValuesList.Count);

        for (int i = 0; i < ValuesList.Count; i++)
        {
            ht.Add(ValuesList[i].name, ValuesList[i].Value);
        }

        return ht;
    }

    public void Deserialize(object data)
    {
        // Expects boxed floats keyed by resolved names, and names that are not present leave their
        // values unchanged. Invalidate makes the next Update send the restored values out as MIDI.
        Dictionary<string, object> dict = (Dictionary<string, object>)data;

        for (int d = 0; d < ValuesList.Count; d++)
        {
            if (dict.ContainsKey(ValuesList[d].name))
            {
                ValuesList[d].Value = (float)dict[ValuesList[d].name];
            }
        }

        Invalidate();
    }

    private void Invalidate()
    {
        invalidated = true;
    }

    public void TearDown()
    {
        LibPdWrapper.Unsubscribe(ResolveDestination("{0}-data", wave));
        LibPdWrapper.RemoveMessageListener(HandleLibPdMsg);
        MidiUnity.ControlIn -= ProcessControl;
    }
}
