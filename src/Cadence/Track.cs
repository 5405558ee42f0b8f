/*
 * Holds one track's playback settings and recorded notes. Setters for progress, voice, range and
 * instrument store the value and raise the matching event. Scale and tonic are read from and
 * written to the attached level when there is one. Record fills a per-beat timeline of nodes and
 * raises TimelineUpdated, solo and mute are kept from being on together, and Destroy detaches the
 * level and notifies Destroyed listeners once.
 */
using System.Collections.Generic;
using MonsterLove.Data;
using UnityEngine;

namespace Cadence
{
    public class Track
    {
        public string uid;
        
        // Timing Master
        public PropertyStore<float> meter = new PropertyStore<float>(4);
        public PropertyStore<float> grain = new PropertyStore<float>(4);
        
        public PropertyStore<bool> soloed = new PropertyStore<bool>(false);
        public PropertyStore<bool> muted = new PropertyStore<bool>(false);
        
        public event System.Action TimelineUpdated;

        /// <summary>
        /// Listeners are cleared after dispatch, so they run once and a second Destroy notifies
        /// nobody.
        /// </summary>
        public void Destroy()
        {
            level = null;
            
            Destroyed?.Dispatch();

            Destroyed = null;
        }
        
        public event System.Action Destroyed;
        public event System.Action<float> Progression;
        
        public event System.Action<TrackManager.Voices> VoiceUpdated;
        public event System.Action<EnsembleInstrument> InstrumentUpdated;
        public event System.Action<int> RangeUpdated;
        
        public LevelMetaData level;
        
        public PropertyList<Node> nodes = new PropertyList<Node>();
        public int soundBank = 2;
        
        /// <summary>
        /// The internal global track ID, is unique per instrument and is not necessarily the visual track, which can be
        /// a subset of global tracks
        /// </summary>
        public int trackID = -1;               
        public GridTrackCacheProps gridCache = new GridTrackCacheProps();
    
        /// <summary>
        /// The outer index is the beat; each inner list holds the nodes recorded on that beat.
        /// </summary>
        public List<List<Node>> timeline = new List<List<Node>>();

        public float Progress
        {
            get
            {
                return progress;
            }
            set
            {
                progress = value;
                Progression?.Dispatch(progress);
            }
        }
        public TrackManager.Voices Voice
        {
            get
            {
                return voice;
            }
            set
            {
                voice = value;
                VoiceUpdated?.Dispatch(voice);
            }
        }
        public Scales Scale
        {
            get
            {
                // overrideScale takes precedence over the level; with no level the value falls
                // back to Major.
                if (overrideScale) return Scales.Atonal;
                return level != null ? level.Scale : Scales.Major;
            }
            set
            {
                // Without a level the assignment is dropped; Tonic's setter behaves the same way.
                if (level != null) level.Scale = value;
            }
        }
        
        public bool overrideScale;
        
        public Notes Tonic
        {
            get
            {
                return level != null ? level.Tonic : Notes.C;
            }
            set
            {
                if (level != null) level.Tonic = value;
            }
        }

        /// <summary>
        /// Reads through instrument, so it throws NullReferenceException while no instrument is
        /// set; IsPercussion does the same.
        /// </summary>
        public int MidiChannel => instrument.LibPDMidiChannel;
        
        public int Range
        {
            get
            {
                return range;
            }
            set
            {
                range = value;
                RangeUpdated?.Dispatch(range);
            }
        }
        
        public void SetMeter(float meter)
        {
            this.meter.Value = meter;
        }
        
        public void SetGrain(float grain)
        {
            this.grain.Value = grain;
        }

        public EnsembleInstrument Instrument
        {
            get
            {
                return instrument;
            }
            set
            {
                instrument = value;
                // A null instrument is stored but raises no InstrumentUpdated.
                if (instrument != null) InstrumentUpdated?.Dispatch(instrument);
            }
        }

        public bool IsPercussion => Instrument.Definition.moduleType == EnsembleManager.ModuleTypes.BOB;
        
        private TrackManager.Voices voice;
        private EnsembleInstrument instrument;
        private int range;
        // Side-effect stuff
        private float progress;

        /// <summary>
        /// Grows the timeline with empty beats up to the given index: an empty timeline and beat 2
        /// adds three lists and puts the nodes in timeline[2]. TimelineUpdated fires once per node
        /// added, and not at all for an empty node list.
        /// </summary>
        public void Record(int beat, params Node[] nodes)
        {
            while(timeline.Count-1 < beat) timeline.Add(new List<Node>());

            for (int i = 0; i < nodes.Length; i++)
            {
                timeline[beat].Add(nodes[i]);
                TimelineUpdated?.Dispatch();
            }
        }

        public void ClearTimeline()
        {
            timeline.Clear();
            TimelineUpdated?.Dispatch();
        }

        /// <summary>
        /// Turning solo on clears mute, and SetMuted does the reverse; turning either one off
        /// leaves the other as it was.
        /// </summary>
        public void SetSolo(bool soloed)
        {
            this.soloed.Value = soloed;
            if (soloed) muted.Value = false;
        }
        
        public void SetMuted(bool muted)
        {
            this.muted.Value = muted;
            if (muted) soloed.Value = false;
        }
    }
}
