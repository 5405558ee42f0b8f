/*
 * Dropdown label showing the current preset of a track's instrument, with the instrument's icon
 * and the track's colour. SetTrack and SetInstrument each move their event subscription from the
 * old object to the new one. As a result, the label follows both instrument swaps on the track and
 * preset changes on the instrument. Expanding the dropdown shows the linked preset list.
 */
using UnityEngine;
using MonsterLove.Data;

public class PresetSelectPModel : DropdownLabelPModel
{
    public PresetListPModel listPModel;

    public PropertyStore<Sprite> icon = new PropertyStore<Sprite>((Sprite)null);

    private TrackManager trackManager;
    private EnsembleManager ensembleManager;
    private Cadence.Track track;
    private EnsembleInstrument instrument;

    /// <summary>
    /// Cleared on quit or destroy so OnDisable stops unsubscribing from objects that may already be
    /// gone.
    /// </summary>
    private bool cleanUp = true;

    private void Awake()
    {
        if (listPModel != null)
        {
            expanded.Bind(listPModel.SetVisible);
        }

        trackManager = Main.GetManager<TrackManager>();
        ensembleManager = Main.GetManager<EnsembleManager>();
    }

    private void OnApplicationQuit()
    {
        // cleanUp can throw lots of errors when switching
        // scenes if not guarded against.
        cleanUp = false;
    }

    private void OnDestroy()
    {
        // cleanUp can throw lots of errors when switching
        // scenes if not guarded against.
        cleanUp = false;
    }


    private void OnDisable()
    {
        // we need to clean up or we get (many) subscription bugs
        // can't unsubscribe from a destroyed object
        if (cleanUp)
        {
            // Passing null releases both the track and instrument subscriptions.
            SetTrack(null);
        }
    }

    public void SetTrack(Cadence.Track newTrack)
    {
        if (track != null)
        {
            track.InstrumentUpdated -= OnInstrumentChanged;
        }

        track = newTrack;

        if (track != null)
        {
            track.InstrumentUpdated += OnInstrumentChanged;
            SetInstrument(track.Instrument);

            var trackDefinition = trackManager.GetTrackDefinition(track.trackID);
            // The colour comes from the track definition looked up by the track's ID.
            SetColor(trackDefinition.tileColor);
        }
        else
        {
            SetInstrument(null);
        }
    }

    private void SetInstrument(EnsembleInstrument newInstrument)
    {
        if (instrument != null)
        {
            instrument.SelectionChanged -= OnPresetChanged;
        }

        instrument = newInstrument;

        if (listPModel != null)
        {
            listPModel.SetInstrument(instrument);
        }

        if (instrument != null)
        {
            instrument.SelectionChanged += OnPresetChanged;
            icon.Value = ensembleManager.FindDefinition(instrument.ModuleType).icons.iconHD;
        }
        else
        {
            icon.Value = null;
        }

        // Refresh the label for the new instrument even though no selection event fired.
        OnPresetChanged();        
    }

    private void OnInstrumentChanged(IPatchable instrument)
    {
        SetInstrument((EnsembleInstrument)instrument);
    }

    private void OnPresetChanged()
    {
        if (instrument == null || instrument.SelectedItem == null)
        {
            SetLabel(string.Empty);
        }
        else
        {
            SetLabel(instrument.SelectedItem.name);
            // Picking a preset also collapses the dropdown; an empty label leaves the dropdown as
            // it is.
            SetExpanded(false);
        }
    }
}
