/*
 * Controls the mixer panel, where each channel slot either has a track and shows its instrument
 * presets, or is empty and offers instruments to add. Channels are the child MixerChannelPModel
 * components, and triggering one selects its track. A state machine picks PresetList when
 * channelSelected maps to an existing track and AddNew otherwise, mirroring the state into mode.
 * Track manager events are listened to only while the panel is visible, and each one recomputes
 * the mode.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using MonsterLove.StateMachine;
using MonsterLove.Data;
using Cadence;

public class MixerPModel : MonoBehaviour
{
    public enum Modes
    {
        PresetList,
        AddNew,
    }

    public PropertyStore<bool> visilbe = new PropertyStore<bool>(false);
    public PropertyStore<Modes> mode = new PropertyStore<Modes>(Modes.AddNew);
    public PropertyStore<int> channelSelected = new PropertyStore<int>(0);
    public PropertyStore<List<Track>> tracks = new PropertyStore<List<Track>>();

    public PresetListPModel presetList;
    
    private TrackManager trackManager;
    private List<MixerChannelPModel> channels = new List<MixerChannelPModel>();
    private StateMachine<Modes> fsm;

    private void Awake()
    {
        // Includes inactive children, so hidden channels are still wired up.
        gameObject.GetComponentsInChildren(true, channels);

        for (int i = 0; i < channels.Count; i++)
        {
            channels[i].Triggered += OnChannelTriggered;
        }

        fsm = StateMachine<Modes>.Initialize(this);
        fsm.Changed += (Modes m) => { mode.Value = m;  };
        trackManager = Main.GetManager<TrackManager>();
    }

    public void SetSelectedChannel(int channelId)
    {
        OnChannelTriggered(channelId);
    }

    public void SetVisible(bool isVisible)
    {
        visilbe.Value = isVisible;

        if (isVisible)
        {
            trackManager.TrackAdded += OnTrackAdded;
            trackManager.TrackDeleted += OnTrackDeleted;
            trackManager.TrackSelected += OnTrackSelected;
        }
        else
        {
            trackManager.TrackAdded -= OnTrackAdded;
            trackManager.TrackDeleted -= OnTrackDeleted;
            trackManager.TrackSelected -= OnTrackSelected;
        }

        // Refreshes immediately so the mode matches the tracks that exist when the panel is shown
        // or hidden.
        UpdateChannels();
    }

    private void OnTrackSelected(Track track)
    {
        if (track != null)
        {
            presetList.SetInstrument(track.Instrument);
            channelSelected.Value = track.trackID;
        }
    }

    private void OnTrackAdded(Track track)
    {
        UpdateChannels();
    }

    private void OnTrackDeleted(Track track, bool onTeardown)
    {
        // Deletions during teardown are ignored, so the panel is not refreshed while tracks are
        // being torn down.
        if (!onTeardown) UpdateChannels();
    }

    private void UpdateChannels()
    {
        tracks.Value = trackManager.Tracks;

        // Example: with channelSelected 3 and no track 3, the mixer goes to AddNew. Once
        // SetInstrument adds track 3, TrackAdded runs this again and the mixer moves to
        // PresetList.
        if (trackManager.FindTrackByID(channelSelected.Value) != null)
        {
            fsm.ChangeState(Modes.PresetList);
        }
        else
        {
            fsm.ChangeState(Modes.AddNew);
        }
    }

    private void OnChannelTriggered(int channelId)
    {
        Track track  = trackManager.FindTrackByID(channelId);
        // The channel is recorded even when empty, so SetInstrument later adds the track to this
        // channel.
        channelSelected.Value = channelId;

        if (track != null)
        {
            trackManager.SelectTrack(track);
            fsm.ChangeState(Modes.PresetList);
        }
        else
        {
            fsm.ChangeState(Modes.AddNew);
        }
    }

    public void SetInstrument(EnsembleManager.ModuleTypes moduleType)
    {
        trackManager.AddTrack(moduleType, channelSelected.Value);
    }

    public void DeleteInstrument()
    {
        if (trackManager.TrackDeleteAvailable)
        {
            // Deletes the selected channel's track through a command, and only when the track
            // manager allows deletion.
            CmdDeleteTrack.Perform(channelSelected.Value);
        }
    }

    public void ReassignInstrument()
    {
        // Returns to instrument selection without removing the channel's track.
        fsm.ChangeState(Modes.AddNew);
    }


    private void PresetList_Enter()
    {
        presetList.SetVisible(true);

        var track = trackManager.FindTrackByID(channelSelected.Value);

        if (track != null)
        {
            OnTrackSelected(track);
        }
    }

    private void PresetList_Exit()
    {
        presetList.SetVisible(false);
    }

    /// <summary>
    /// Track watched while in AddNew, so a reassigned instrument can return the panel to
    /// PresetList.
    /// </summary>
    private Track addNew_track;
    private void AddNew_Enter()
    {
        addNew_track = trackManager.FindTrackByID(channelSelected.Value);

        if (addNew_track != null)
        {
            addNew_track.InstrumentUpdated += OnAddNewInstrUpdated;
            addNew_track.Destroyed += OnAddNewTrackDestroyed;
        }
    }

    /// <summary>
    /// A destroyed track drops its subscriptions and the reference, so nothing is unsubscribed from
    /// it later.
    /// </summary>
    private void OnAddNewTrackDestroyed()
    {
        if (addNew_track != null)
        {
            addNew_track.InstrumentUpdated -= OnAddNewInstrUpdated;
            addNew_track.Destroyed -= OnAddNewTrackDestroyed;
            addNew_track = null;
        }
    }

    private void OnAddNewInstrUpdated(EnsembleInstrument instr)
    {
        fsm.ChangeState(Modes.PresetList);
    }

    private void AddNew_Exit()
    {
        if (addNew_track != null)
        {
            addNew_track.InstrumentUpdated -= OnAddNewInstrUpdated;
            addNew_track.Destroyed -= OnAddNewTrackDestroyed;
            addNew_track = null;
        }
    }
}
