/*
 * Button for one Track: a click raises TrackTriggered with the assigned track, and the attached
 * SelectableButton's sprites follow that track's instrument icons. Assigning Track moves the
 * Destroyed and InstrumentUpdated subscriptions from the old track to the new one and applies the
 * new instrument's icons at once. When the track is destroyed the reference is cleared, and from
 * then on clicks raise nothing.
 */
using System;
using Cadence;
using UnityEngine;
using UnityEngine.UI;

public class CadenceTrackButton : MonoBehaviour {

    public event Action<Track> TrackTriggered;

    private Button button;
    private SelectableButton selectable;
    private Track track;

    void Awake() {
        selectable = GetComponent<SelectableButton>();
        button = GetComponent<Button>();
        button.onClick.AddListener(Trigger);
    }

    void OnTrackDestroyed() {
        track.Destroyed -= OnTrackDestroyed;
        track = null;
    }

    void OnTrackInstrUpdated(EnsembleInstrument instrument) {
        var def = instrument.Definition; 
        if (selectable != null) {
            selectable.ReplaceSprites(def.icons.icon, def.icons.iconSelected);
        }
    }

    public Track Track {
        get { return track; }
        set {
            if (track != null) {
                track.Destroyed -= OnTrackDestroyed;
                track.InstrumentUpdated -= OnTrackInstrUpdated;
            }
            track = value;
            if (track != null) {
                track.Destroyed += OnTrackDestroyed;
                track.InstrumentUpdated += OnTrackInstrUpdated;

                // Applies the current instrument's icons now, so the button is correct without
                // waiting for an InstrumentUpdated event.
                OnTrackInstrUpdated(track.Instrument);
            }
        }
    }
    public bool Selected {
        get { return selectable.Selected; }
        set { if (selectable != null) { selectable.Selected = value; } }
    }

    public void Trigger() {
        if (track != null) {
            TrackTriggered.Dispatch(track);
        }
    }
}
