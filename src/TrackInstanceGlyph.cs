/*
 * Shows a synth or drums sprite for the track it is bound to, and swaps the sprite when that
 * track's instrument changes. SetTrack moves the event subscriptions to the new track. OnDestroy
 * and the track's own Destroyed event both unbind through SetTrack(null).
 */
using Cadence;
using UnityEngine;

public class TrackInstanceGlyph : MonoBehaviour
{
    public Sprite spriteSynth;
    public Sprite spriteDrums;

    SpriteRenderer sprite;
    Track currentTrack;

    private void Awake()
    {
        sprite = GetComponent<SpriteRenderer>();
    }

    private void OnDestroy()
    {
        SetTrack(null);
    }

    public void SetTrack(Track track)
    {
        // The old track is unsubscribed first, so it stops calling into this glyph once it has
        // been replaced.
        if (currentTrack != null)
        {
            currentTrack.InstrumentUpdated -= OnInstrumentUdpated;
            currentTrack.Destroyed -= OnTrackDestoryed;
        }

        currentTrack = track;

        if (currentTrack != null) {
            currentTrack.InstrumentUpdated += OnInstrumentUdpated;
            currentTrack.Destroyed += OnTrackDestoryed;
        }
    }

    private void OnTrackDestoryed() => SetTrack(null);

    private void OnInstrumentUdpated(EnsembleInstrument instrument) 
    {
        if (instrument == null)
            return;

        var engine = instrument;
        // Module types other than these two leave the current sprite unchanged.
        switch (engine.ModuleType)
        {
            case EnsembleManager.ModuleTypes.CX7:
                sprite.sprite = spriteSynth;
                break;
            case EnsembleManager.ModuleTypes.BOB:
                sprite.sprite = spriteDrums;
                break;
        }
    }
}
