/*
 * One mixer channel slot, holding a single track or none. It shows that track's solo and mute
 * state, its instrument icon, and an add button only while the slot is empty. Init swaps tracks by
 * first detaching from the old track's events and bindings, then attaching to the new one.
 * Disabling the slot or destroying its track both call Init(null) to empty it. Selection follows
 * the mixer's channelSelected value compared with channelId. User actions go out through the track
 * manager, a delete command or the Triggered event.
 */
using UnityEngine;
using UnityEngine.UI;
using Febucci.UI;

using MonsterLove.Data;
using Cadence;
using TMPro;

public class MixerChannelPModel : MonoBehaviour
{
    /// <summary>
    /// Compared against the mixer's selected channel id and sent with Triggered.
    /// </summary>
    public int channelId;
    public MixerPModel mixerPModel;
    public PresetSelectPModel presetPModel;

    public PropertyStore<bool> visible = new PropertyStore<bool>(true);
    public PropertyStore<EnsembleManager.ModuleTypes> instrument = new PropertyStore<EnsembleManager.ModuleTypes>(EnsembleManager.ModuleTypes.CX7);
    public PropertyStore<Track> track = new PropertyStore<Track>(null);
    public PropertyStore<bool> deleteEnabled = new PropertyStore<bool>(false);
    public PropertyStore<bool> addButtonVisible = new PropertyStore<bool>(true);
    public PropertyStore<bool> selected = new PropertyStore<bool>(true);
    public PropertyStore<bool> soloActive = new PropertyStore<bool>(false);
    public PropertyStore<bool> muteActive = new PropertyStore<bool>(false);
    public PropertyStore<Sprite> icon = new PropertyStore<Sprite>(null);

    public event System.Action<int> Triggered;

    TrackManager trackManager;
    EnsembleManager ensembleManager;

    void Awake()
    {
        trackManager = Main.GetManager<TrackManager>();
        ensembleManager = Main.GetManager<EnsembleManager>();

        mixerPModel.channelSelected.Bind(OnChannelSelected);
    }

    void OnDisable()
    {
        Init(null);
    }

    public void Init(Track newTrack)
    {
        // Passing the current track again returns early, so its handlers and bindings are never
        // attached twice.
        if (track.Value == newTrack) { return; }

        if (track.Value != null)
        {
            track.Value.Destroyed -= OnTrackDestroyed;
            track.Value.InstrumentUpdated -= OnTrackInstrUpdated;
            track.Value.soloed.Unbind(soloActive);
            track.Value.muted.Unbind(muteActive);
            icon.Value = null;
        }

        track.Value = newTrack;
        // The preset model receives the new track, including null when the slot empties.
        presetPModel.SetTrack(track.Value);
        addButtonVisible.Value = track.Value == null;

        if (track.Value != null)
        {
            track.Value.Destroyed += OnTrackDestroyed;
            track.Value.InstrumentUpdated += OnTrackInstrUpdated;
            track.Value.soloed.Bind(soloActive);
            track.Value.muted.Bind(muteActive);
            // The icon is the HD icon from the ensemble definition of the track's instrument
            // module type. OnTrackInstrUpdated repeats this lookup when the instrument changes.
            icon.Value = ensembleManager.FindDefinition(track.Value.Instrument.Definition.moduleType).icons.iconHD;
        }
    }

    void OnTrackInstrUpdated(EnsembleInstrument instr)
    {
        icon.Value = ensembleManager.FindDefinition(instr.Definition.moduleType).icons.iconHD;
    }

    void OnChannelSelected(int channelId)
    {
        selected.Value = this.channelId == channelId;
    }

    void OnTrackDestroyed()
    {
        Init(null);
    }

    public void SetVisible(bool isVisible)
    {
        visible.Value = isVisible;
    }

    /// <summary>
    /// This method and both toggles read track.Value, so they need a track in the slot.
    /// </summary>
    public void DeleteTrack()
    {
        CmdDeleteTrack.Perform(track.Value.trackID);
    }

    public void SelectTrack()
    {
        // Only raises Triggered with this slot's id. The selected flag changes when the mixer's
        // channelSelected value does.
        Triggered.Dispatch(channelId);
    }

    public void AddTrack(EnsembleManager.ModuleTypes moduleType, int trackID)
    {
        trackManager.AddTrack(moduleType, trackID);
    }

    public void ToggleSolo()
    {
        // Sends the opposite of the track's current state to the track manager; soloActive then
        // follows through the binding made in Init.
        trackManager.SetTrackSolo(track.Value, !track.Value.soloed.Value);
    }

    public void ToggleMute()
    {
        trackManager.SetTrackMute(track.Value, !track.Value.muted.Value);
    }
}
