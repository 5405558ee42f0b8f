/*
 * Manages up to MAX_TRACKS tracks, each with a trackID from 0 to 3 and bound to an instrument
 * through the ensemble manager, and remembers which track is selected. Tracks are created when a
 * level is created, through the public AddTrack, or on load; all three paths go through the
 * private AddTrack, which checks the ID, binds the instrument and dispatches TrackAdded. The
 * selection follows the draw tool's selection and moves when the selected track is deleted. Mute
 * and solo changes recompute the volume of every track's slot. Triggered nodes are recorded into
 * their track's timeline, which is cleared each time the graph starts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cadence;
using MonsterLove.StateMachine;

public class TrackManager : MonoBehaviour, ISerializable
{
    public enum Voices
    {
        Default,
        Lead,
        Bass,
        Drums,
        Fx,
        Chords
    }
    
    /// <summary>
    /// Valid track IDs are 0 to MAX_TRACKS - 1, checked in both AddTrack methods.
    /// </summary>
    public const int MAX_TRACKS = 4;
    public TrackDefinitionCollection trackDefs;
    public bool debug;

    private LevelManager levelManager;
    private EnsembleManager ensembleManager;
    private GraphManager graphManager;
    private DrawManager drawManager;
    private AudioManager audioManager;

    private List<Track> tracks;

    private Track selectedTrack;

    public event Action<Track> TrackSelected;
    public event Action<Track> TrackAdded;
    public event Action<Track, bool> TrackDeleted;
    public float trackOffset = 20;

    private void Awake()
    {
        tracks = new List<Track>();


        ensembleManager = Main.GetManager<EnsembleManager>();
        graphManager = Main.GetManager<GraphManager>();
        drawManager = Main.GetManager<DrawManager>();
        audioManager = Main.GetManager<AudioManager>();
    }

    private void Start()
    {
        // levelManager is assigned only here, so the public AddTrack and DeserializeTrack need
        // Start to have run first.
        levelManager = Main.GetManager<LevelManager>();
        graphManager.NodePlayed += OnNodeTriggered;
        graphManager.Started += OnGraphStarted;
        levelManager.LevelAdded += OnLevelCreated;
        drawManager.activeSelection.Bind(OnDrawSelectionChanged);
    }

    private void OnLevelPreload()
    {
        ClearAll();
    }
    
    private void OnLevelCreated(LevelMetaData lvl)
    {
        // If track 0 already exists, AddTrack only replaces its instrument, and the level is still
        // set on that existing track.
        AddTrack(EnsembleManager.ModuleTypes.HELM, 0);
        // LevelAdded comes before the new level is made current, so the track takes it from here.
        FindTrackByID(0).level = lvl;
    }


    void OnGUI()
    {
        // The overlay draws one line per track with its slot and MIDI channel details, but only
        // while debug is set.
        if (debug == false)
        {
            return;
        }
        
        GUI.Box(new Rect(20, 20, 400, 400), string.Empty);
        using (new GUILayout.AreaScope(new Rect(20, 20, 400, 800)))
        {
            GUILayout.Label("Slots ========>");
            // debug stuff
            PluginHost.Instance.PrintSlots();
            GUILayout.Space(16);
            GUILayout.Label("Tracks ========>");
            for (int i = 0; i < tracks.Count; i++)
            {
                var t = tracks[i];
                
                GUILayout.Label($"{i}. Track {t.trackID} mod {t.Instrument.ModuleType} slot {t.Instrument.SlotID} ch-slot {t.Instrument.midiChannel.slot.channel} ch-midi {t.Instrument.midiChannel.Channel} ch-lib {t.Instrument.midiChannel.LibPDChannel}");
            }
        }
    }

    public void AddTrack(EnsembleManager.ModuleTypes instrument, int trackID)
    {
        Debug.Log($"Adding new track in track {trackID} as {instrument}");

        // Out-of-range IDs return silently after the log, and nothing is created.
        if (trackID < 0 || trackID >= MAX_TRACKS)
        {
            return;
        }

        for (int i = 0; i < tracks.Count; i++)
        {
            if (tracks[i].trackID == trackID)
            {
                Debug.LogWarning($"Trying to add track in slot {trackID}, but it already exists. Replacing");
                // An existing ID keeps its track, uid and selection and swaps only the instrument.
                ReplaceTrackInstrument(tracks[i], instrument);
                return;
            }
        }

        var track = new Track()
        {
            trackID = trackID,
            uid = Guid.NewGuid().ToString(),
            Voice = Voices.Default,
            level = levelManager.CurrentLevel,
            Range = 2
        };
        
        AddTrack(track, instrument);
        
        // A newly added track always becomes the selected track.
        SelectTrack(track);
    }

    public void SelectTrack(Track track)
    {
        // Reselecting the current track returns early and dispatches no TrackSelected.
        if (track == selectedTrack)
        {
            return;
        }
        
        if (tracks.Contains(track) == false)
        {
            throw new ArgumentException("There is not reference to the track you have tried to select, uid: " + track.uid);
        }
        
        selectedTrack = track;

        TrackSelected.Dispatch(selectedTrack);
    }

    public Track GetSelectedTrack()
    {
        return this.selectedTrack;
    }

    public int GetValidTrackID()
    {
        if (selectedTrack != null)
        {
            return selectedTrack.trackID;
        }
        
        // Falls back to track ID 0 when nothing is selected.
        return 0;
    }

    public void ClearAll()
    {
        for (int i = tracks.Count - 1; i >= 0; i--)
        {
            var track = tracks[i];
            
            // The track is removed before TrackDeleted fires, so listeners see the list without
            // it; true marks a bulk clear, and DeleteTrack passes false.
            tracks.RemoveAt(i);
            TrackDeleted.Dispatch(track, true);
            track.Destroy();
        }

        selectedTrack = null;
    }

    public void DeleteTrack(Track track)
    {
        // Deletion is refused while one track or fewer remains, so a single delete never leaves
        // the list empty.
        if (TrackDeleteAvailable == false)
        {
            return;
        }

        tracks.Remove(track);
        TrackDeleted.Dispatch(track, false);
        track.Destroy();

        if (selectedTrack == track)
        {
            selectedTrack = null;

            if (tracks.Count > 0)
            {
                // When the selected track is deleted, selection moves to the first remaining
                // track.
                SelectTrack(tracks[0]);
            }
        }
    }

    public TrackDefinition GetTrackDefinition(int trackID)
    {
        return trackDefs.GetTrackDefinition(trackID);
    }

    /// <summary>
    /// Gets LibPD midi channel for the track with given id
    /// </summary>
    public int GetMidiChannel(int trackID)
    {
        // Falls back to the first track when no track has this ID, and to channel 0 when there are
        // no tracks.
        Track track = FindTrackByID(trackID);

        if (track == null && tracks.Count > 0)
        {
            track = tracks[0];
        }


        if (track == null)
        {
            return 0;
        }

        return track.Instrument.LibPDMidiChannel;
    }

    /// <summary>
    /// Find a track by its UID
    /// </summary>
    public Track FindTrackByUID(string trackID)
    {
        // List.Find returns null when no uid matches.
        return tracks.Find(t => t.uid == trackID);
    }

    /// <summary>
    /// Find a track by its Slot ID id
    /// </summary>
    public Track FindTrackByID(int id)
    {
        for (int i = 0; i < tracks.Count; i++)
        {
            if (tracks[i].trackID == id)
            {
                return tracks[i];
            }
        }

        return null;
    }

    public void SetTrackMute(Track track, bool muted)
    {
        track.SetMuted(muted);
        UpdateAudioLevels();
    }

    public void SetTrackSolo(Track track, bool soloed)
    {
        track.SetSolo(soloed);
        UpdateAudioLevels();
    }


    private void UpdateAudioLevels()
    {
        // Any soloed track overrides mute. For example, with A soloed and B only muted, A gets 1
        // and B gets 0; with nothing soloed, every unmuted track gets 1 and every muted track gets
        // 0.
        var someSoloed = false;
        
        for (int i = 0; i < tracks.Count; i++)
        {
            if (tracks[i].soloed)
            {
                someSoloed = true;
                break;
            }
        }
        
        for (int i = 0; i < tracks.Count; i++)
        {
            if (someSoloed)
            {
                var lvl = (someSoloed && tracks[i].soloed.Value) ? 1.0f : 0.0f;
                audioManager.SetVolumeForChannel(tracks[i].Instrument.SlotID, lvl);
            }
            else
            {
                var lvl = tracks[i].muted.Value == false ? 1.0f : 0.0f;
                audioManager.SetVolumeForChannel(tracks[i].Instrument.SlotID, lvl);
            }
        }
    }

    #region Getters/Setters

    public List<Track> Tracks => tracks;

    public bool TrackAvailable => (tracks.Count < MAX_TRACKS);

    /// <summary>
    /// The null-conditional makes this false while tracks is still null, because null &gt; 1 is
    /// false.
    /// </summary>
    public bool TrackDeleteAvailable => (tracks?.Count > 1);

    #endregion

    #region Callbacks

    private void OnDrawSelectionChanged(IActor actor)
    {
        // A cleared selection keeps the current track selected.
        if (actor == null)
        {
            return;
        }

        var track = FindTrackByID(actor.TrackID.Value);

        if (track == null)
        {
            // An actor whose track ID has no track selects the first track, which needs at least
            // one track to exist.
            track = tracks[0];
        }
        
        SelectTrack(track);
    }

    private void OnGraphStarted(GraphScoreData scoreData)
    {
        for (int i = 0; i < tracks.Count; i++)
        {
            tracks[i].ClearTimeline();
        }
    }

    private void OnNodeTriggered(Node node)
    {
        var track = FindTrackByID(node.TrackID.Value);

        // Nodes whose track ID has no track are not recorded.
        if (track != null)
        {
            // The record time is the current tick time divided by 960.
            track.Record(Metronome.CurrentTick.tickTime / 960, node);
        }
    }

    #endregion

    #region private methods

    private void AddTrack(Track track, EnsembleManager.ModuleTypes instrument, string presetID = null)
    {
        if (track.trackID < 0 || track.trackID >= MAX_TRACKS)
        {
            // Invalid IDs are logged and dropped, so on load an out-of-range saved track is
            // skipped.
            Debug.LogError($"Trying to add track with id {track.trackID}, this is invalid, must be between 0 and {MAX_TRACKS}");
            return;
        }

        track.Instrument = ensembleManager.BindTrackToInstrument(track, instrument, presetID);

        tracks.Add(track);
        
        TrackAdded.Dispatch(track);
    }

    private void ReplaceTrackInstrument(Track track, EnsembleManager.ModuleTypes instrument)
    {
        // The old instrument is detached from the track before a new one is bound, and no preset
        // is passed.
        track.Instrument.Track = null;
        track.Instrument = ensembleManager.BindTrackToInstrument(track, instrument);
    }
    #endregion

    #region Save/Load

    public object Serialize()
    {
        var list = new List<object>(Tracks.Count);

        for (int i = 0; i < tracks.Count; i++)
        {
            list.Add(SerializeTrack(tracks[i]));
        }

        return list;
    }


    public object SerializeTrack(Track track)
    {
        var trackDict = new Dictionary<string, object>();

        trackDict.Add("soundBank", track.soundBank);
        trackDict.Add("uid", track.uid);

        trackDict.Add("voice", Enum.GetName(typeof(Voices), track.Voice));
        trackDict.Add("range", track.Range);
        trackDict.Add("meter", track.meter.Value);
        trackDict.Add("grain", track.grain.Value);
        trackDict.Add("trackID", track.trackID);

        // The preset and instrument keys are written only when an instrument is bound, and
        // DeserializeTrack has defaults for both.
        if (track.Instrument != null)
        {
            trackDict.Add("preset",  track.Instrument.SelectedItem.uid);
            trackDict.Add("instrument",  Enum.GetName(typeof(EnsembleManager.ModuleTypes), track.Instrument.ModuleType));
        }

        return trackDict;
    }

    public void Deserialize(object data)
    {
        // Clearing first dispatches TrackDeleted(true) for every existing track before the saved
        // ones are added.
        ClearAll();

        var trackList = (List<object>) data;

        for (int i = 0; i < trackList.Count; i++)
        {
            DeserializeTrack(trackList[i]);
        }

        // Only the first loaded track is selected, and an empty or fully rejected list throws
        // here.
        SelectTrack(tracks[0]);
    }

    public void DeserializeTrack(object data)
    {
        var track = new Track();

        var dict = (Dictionary<string, object>) data;

        // The level comes from GetLoadingLevel rather than CurrentLevel, so tracks attach to the
        // level that is loading.
        track.level = levelManager.GetLoadingLevel();
        
        if (dict.ContainsKey("uid"))
        {
            track.uid = (string) dict["uid"];
        }
        else
        {
            track.uid = Guid.NewGuid().ToString();
        }

        // Range defaults to 2, the same value AddTrack gives new tracks.
        track.Range = dict.ContainsKey("range") ? (int)dict["range"] : 2;

        if (dict.ContainsKey("trackID"))
        {
            track.trackID = (int) dict["trackID"];
        }

        if (dict.ContainsKey("meter"))
        {
            // The unboxing casts throw unless the stored values are exactly a boxed float here and
            // a boxed int for the integer fields.
            track.meter.Value = (float) dict["meter"];
        }

        if (dict.ContainsKey("grain"))
        {
            track.grain.Value = (float) dict["grain"];
        }

        if (dict.ContainsKey("soundBank"))
        {
            track.soundBank = (int)dict["soundBank"];
        }

        if (dict.ContainsKey("voice"))
        {
            track.Voice = (Voices) Enum.Parse(typeof(Voices), (string) dict["voice"]);
        }
        else
        {
            track.Voice = Voices.Default;
        }

        // Saves without an instrument load as CX7, and a missing preset passes null to
        // BindTrackToInstrument.
        var instrumentType = dict.ContainsKey("instrument") ? 
            (EnsembleManager.ModuleTypes)Enum.Parse(typeof(EnsembleManager.ModuleTypes), (string)dict["instrument"])
            : EnsembleManager.ModuleTypes.CX7;
        
        var presetID = dict.ContainsKey("preset") ? 
            (string)dict["preset"]
            : null;

        AddTrack(track, instrumentType, presetID);
    }

    #endregion
}
