using System;
using System.Collections.Generic;
using Cadence;

/// <summary>
/// An instrument loaded into a plug-in slot and lent to a track. It is also the list data of its
/// preset list: the items are the bank's presets and the selection is the loaded preset.
/// </summary>
public class EnsembleInstrument : IPatchable, IListDataProvider<EnsemblePresetMetaData>
{
    private EnsemblePresetBank bank;
    private EnsemblePresetMetaData selectedPreset;
    private Track track;

    /// <summary>
    /// MIDI channel of the slot: EnsembleManager forces it to SlotID + 1.
    /// </summary>
    public MidiChannel midiChannel = new MidiChannel();

    public event Action Changed;
    public event Action SelectionChanged;

    public EnsembleInstrument(EnsemblePresetBank bank)
    {
        this.bank = bank;
        bank.PresetsChanged += OnPresetsChanged;
    }

    public EnsemblePresetBank Bank => bank;
    public ModuleDef Definition => bank.definition;
    public EnsembleManager.ModuleTypes ModuleType => Definition.moduleType;

    public int SlotID { get; set; }
    public IModuleMapping Mapping { get; set; }

    /// <summary>
    /// The track playing this instrument; null while it is idle and may be reused. A destroyed
    /// track (a level being cleared) lets go of it, so the next level reuses or unloads it.
    /// </summary>
    public Track Track
    {
        get { return track; }
        set
        {
            if (track != null)
            {
                track.Destroyed -= UnbindTrack;
            }
            track = value;
            if (track != null)
            {
                track.Destroyed += UnbindTrack;
            }
        }
    }
    public bool Used => Track != null;

    /// <summary>
    /// Zero-based channel that the Pure Data patch and the synth slot listen on.
    /// </summary>
    public int LibPDMidiChannel => midiChannel.LibPDChannel;

    public EnsemblePresetMetaData SelectedItem
    {
        get { return selectedPreset; }
        set
        {
            selectedPreset = value;
            SelectionChanged.Dispatch();
        }
    }

    public IList<EnsemblePresetMetaData> Items => bank.presets;

    /// <summary>
    /// Presets of the shipped banks are not moved between lists.
    /// </summary>
    public bool TransferEnabled => false;

    public void UnbindTrack()
    {
        Track = null;
    }

    private void OnPresetsChanged()
    {
        Changed.Dispatch();
    }
}
