/*
 * Represents a graph node placed on a tile and assigned to a track, holding its notes, its hub of
 * edges and its behaviour. Setting Tile or Track rebinds the node's island, track and cell
 * properties and its membership in the track, and the destruction of either one destroys the node.
 * Notes are added through AddNote, which on melodic tracks trims or removes the existing notes
 * that overlap the new one. While the node is bound to a track, notes are rescaled when the track
 * meter changes.
 */
using Cadence;
using System.Collections.Generic;
using System;
using UnityEngine;
using MonsterLove.Data;

public class Node : IComparable<Node>, IActor, IFindable, IHubOwner
{
    public event Action Updated;
    public event Action Triggered;
    public event Action<Node> NodeDestroyed;
    public event Action<bool> FeignDeath;
    public Kind kind;

    public PropertyList<Note> notes = new PropertyList<Note>();

    private PropertyStore<int> graphID = new PropertyStore<int>(-1);

    private INodeBehaviour behaviour;
    public INodeBehaviourWithTarget behaviourWithTarget;


    public int baseValue = 4;

    private Tile tile;

    private Island island;

    private Vector3 origin;
    public NodeInstance instance;
    public int index;


    private bool isStart = false;
    private bool monophonic = true;
    public char graphScore;
    public bool isLoopMember = false;
    public bool triplet = false;
    public bool dotted = false;
    public Node() : this(null)
    {
    }

    public Node(Cadence.Track track)
    {
        // Each node takes the next value of the static counter for its identity name, so the first
        // node created is named Node0.
        identity = new Identity(this, "Node" + count++);
        hub = new Hub(this);
        origin = default(Vector3);
        triggeredPulses = new List<Pulse>(8);
        // Assigned through the property so that the node subscribes to the track's events and
        // joins its node list.
        Track = track;
    }

    /// <summary>
    /// Setting the behaviour also installs it on the hub. It is cached as behaviourWithTarget when
    /// it implements that interface, and the cache is cleared otherwise; HasBehaviourWithTarget
    /// reads that cache.
    /// </summary>
    public INodeBehaviour Behaviour
    {
        get => behaviour;
        set
        {
            behaviour = value;
            Hub.Behaviour = value;
            if (behaviour is INodeBehaviourWithTarget)
            {
                behaviourWithTarget = (INodeBehaviourWithTarget)behaviour;
            }
            else
            {
                behaviourWithTarget = null;
            }
        }
    }

    public ActorTypes ActorType => ActorTypes.Node;

    /// <summary>
    /// The meter the note positions were last scaled for. It starts at 4, and OnMeterChanged scales
    /// notes by the ratio of this value to the new meter.
    /// </summary>
    private float lastMeter = 4f;
    public IActorInstance Instance => instance;
    public event Action<IActor> ActorDestroyed;
    public event Action<IHubOwner> HubOwnerDestroyed;
    public event Action<IFindable> FindableDestroyed;

    /// <summary>
    /// Scratch list of notes to remove. WriteNoteChange fills it, BeginNoteChange empties it, and
    /// FlushNoteChange deletes its contents.
    /// </summary>
    private List<Note> notesToDelete = new List<Note>();


    public Hub Hub => hub;
    public Kind Kind => kind;
    public Identity Identity => identity;
    public PropertyStore<int> IslandID => islandID;
    public PropertyStore<int> TrackID => trackID;
    public CellEntity Cell => _cell;

    /// <summary>
    /// Read through the tile, so reading it while no tile is set throws a null reference exception.
    /// Assigning it always throws.
    /// </summary>
    public Island Island
    {
        get
        {
            return tile.Island;
        }
        set
        {
            throw new Exception("Node cannot set island. Set node.Tile.Island instead");
        }
    }

    public bool Locked
    {
        get;
        set;
    }
    public bool HasBehaviourWithTarget => behaviourWithTarget != null;

    private PropertyStore<int> trackID = new PropertyStore<int>(0);

    private PropertyStore<int> islandID = new PropertyStore<int>(-1);

    private CellEntity _cell = new CellEntity();


    private void HandleTrackDestroyed()
    {
        Debug.Log($"Track Destroyed {trackID.Value}");
        Destroy();
    }

    /// <summary>
    /// Moves the stored origin and raises Updated. WorldPosition ignores the origin while an
    /// instance exists.
    /// </summary>
    public void Translate(float x, float y, float z)
    {
        origin.x += x;
        origin.y += y;
        origin.z += z;
        Updated?.Invoke();
    }

    public void SetOrigin(Vector3 pos)
    {
    }

    public Vector3 WorldPosition
    {
        get
        {
            if (instance != null)
            {
                return instance.transform.position;
            }
            else
            {
                return origin;
            }
        }
    }

    /// <summary>
    /// Starts from the ticks of the track meter, or a meter of 4 when there is no track. Triplet
    /// scales by 2/3 and dotted by 1.5, applied in that order. For example, 960 becomes 640 when
    /// triplet, 1440 when dotted, and 960 again when both are set.
    /// </summary>
    public int Length
    {
        get
        {
            int meter = Metronome.MeterToTicks(track != null ? track.meter.Value : 4);
            if (triplet)
            {
                meter = Mathf.RoundToInt(meter * 2f / 3f);
            }
            if (dotted)
            {
                meter = Mathf.RoundToInt(meter * 1.5f);
            }
            return meter;
        }
    }

    public Vector3 Origin => origin;

    public PropertyStore<int> GraphID => graphID;

    public string uid => Identity.UID;
    /// <summary>
    /// Fires only when the node has at least one note, since GetNote returns -1 otherwise.
    /// </summary>
    public void Trigger()
    {
        if (GetNote() < 0)
        {
            return;
        }
        Triggered?.Dispatch();
    }

    public Tile Tile
    {
        get
        {
            return tile;
        }
        set
        {
            // Detaches from the previous tile's event and bindings and clears its occupant before
            // attaching to the new tile. The new tile then feeds the island ID, track ID and cell
            // position.
            if (tile != null)
            {
                tile.TileDestroyed -= OnTileDestroyed;
                tile.IslandID.Unbind(IslandID);
                tile.TrackID.Unbind(OnTrackIdChanged);
                tile.Cell.position.Unbind(Cell.position);
                tile.Occupant = null;
            }
            tile = value;
            if (tile != null)
            {
                tile.TileDestroyed += OnTileDestroyed;
                tile.IslandID.Bind(IslandID);
                tile.TrackID.Bind(OnTrackIdChanged);
                tile.Cell.position.Bind(Cell.position);
                tile.Occupant = this;
            }
            else
            {
                // With no tile, nothing feeds the island ID, so it is reset to -1 directly.
                islandID.Value = -1;
            }
        }
    }

    public Types NodeType
    {
        get => (Types)kind.species;
        set => kind = (Kind)value;
    }

    /// <summary>
    /// Orders nodes by origin x, then z, then y in descending order. A null node sorts before any
    /// node.
    /// </summary>
    public int CompareTo(Node other)
    {
        if (other == null)
            return 1;

        int result = origin.x.CompareTo(other.origin.x);
        if (result == 0)
        {
            result = origin.z.CompareTo(other.origin.z);
            if (result == 0)
            {
                result = origin.y.CompareTo(other.origin.y) * -1;
            }
        }

        return result;
    }

    /// <summary>
    /// Listeners are notified before the bindings are removed, so handlers still see the node's
    /// track and tile. Clearing Track and Tile afterwards unsubscribes from both and frees the
    /// tile's occupant slot.
    /// </summary>
    public void Destroy()
    {
        if (Track != null)
        {
            Track.nodes.Remove(this);
        }
        NodeDestroyed?.Dispatch(this);
        ActorDestroyed?.Dispatch(this);
        HubOwnerDestroyed?.Dispatch(this);
        FindableDestroyed?.Dispatch(this);
        trackID.UnbindAll();
        graphID.UnbindAll();
        islandID.UnbindAll();
        Track = null;
        Tile = null;
        hub.Clear();
        Updated = null;
        NodeDestroyed = null;
    }

    public void Feint(bool hide)
    {
        FeignDeath?.Invoke(hide);
    }

    /// <summary>
    /// Replaces the kind, then raises Updated before TypeChanged.
    /// </summary>
    public void SetType(Node.Types newType)
    {
        kind = (Kind)newType;
        Updated?.Dispatch();
        TypeChanged?.Dispatch(this);
    }

    public event Action<Node> NoteChanged;
    public event Action<Node,int> TrackIDChanged;

    public event Action<Node> TypeChanged;

    private Cadence.Track track;

    public Cadence.Track Track
    {
        // Mirrors the Tile setter. It leaves the old track's destruction event, meter binding and
        // node list, then joins the new track's.
        set
        {
            if (track != null)
            {
                track.Destroyed -= HandleTrackDestroyed;
                track.meter.Unbind(OnMeterChanged);
                track.nodes.Remove(this);
            }
            track = value;
            if (track != null)
            {
                track.Destroyed += HandleTrackDestroyed;
                track.meter.Bind(OnMeterChanged);
                track.nodes.Add(this);
            }
        }
        get => track;
    }

    public List<Edge> EdgesAll => Hub.EdgesAll;
    public List<Edge> EdgesInput => Hub.EdgesInput;
    public List<Edge> EdgesOutput => Hub.EdgesOutput;

    /// <summary>
    /// Returns the midi value of the first note, or -1 when there are no notes.
    /// </summary>
    public int GetNote()
    {
        if (notes.Count > 0)
        {
            return notes[0].midi;
        }
        return -1;
    }

    /// <summary>
    /// An out-of-range index is logged and yields 48 instead of throwing.
    /// </summary>
    public int GetNote(int noteIndex)
    {
        if (noteIndex < 0 || noteIndex >= notes.Count)
        {
            Debug.LogError($"NoteIndex {noteIndex} is out of range. Note count {notes.Count}");
            return 48;
        }
        return notes[noteIndex].midi;
    }

    /// <summary>
    /// With no notes, a first note starting at tick 0 is created. Its length is 240 ticks on a
    /// percussion track, and otherwise the ticks of the track meter, or of a meter of 4 without a
    /// track. With notes present, only the first note's pitch changes.
    /// </summary>
    public void SetNote(int newNote)
    {
        if (notes.Count < 1)
        {
            float meter = track != null ? track.meter.Value : 4;
            int length = track != null && track.IsPercussion ? 240 : Metronome.MeterToTicks(meter);
            AddNote(newNote, 0, length);
        }
        else
        {
            var note = notes[0];
            note.midi = newNote;
            notes[0] = note;
        }
        NoteChanged?.Dispatch(this);
    }

    public Note AddNote(int midi, int start, int length)
    {
        var note = new Note()
        {
            midi = midi,
            start = start,
            length = length,
            node = this
        };
        return AddNote(note);
    }

    /// <summary>
    /// The order of steps matters. The delete list is cleared first, existing notes are trimmed
    /// around the new note, the new note is added, and then the collected overlaps are deleted.
    /// </summary>
    public Note AddNote(Note note)
    {
        note.node = this;

        BeginNoteChange();

        // Trimming runs only for a non-percussion track, so notes on percussion tracks or on nodes
        // without a track may overlap.
        if (track != null && !track.IsPercussion)
        {
            WriteNoteChange(note);
        }

        notes.Add(note);

        FlushNoteChange();

        NoteChanged?.Dispatch(this);
        return note;
    }

    /// <summary>
    /// The length is clamped to at least one grain of the meter. For example, with 960 meter ticks
    /// and a grain of 4, a request of 100 becomes 240. A track must be set.
    /// </summary>
    public void ModifyNote(Note note, int lengthTicks)
    {
        int minResolution = Mathf.RoundToInt(Metronome.MeterToTicks(track.meter.Value) / track.grain.Value);
        note.length = Mathf.Max(lengthTicks, minResolution);

        BeginNoteChange();

        for (int i = 0; i < notes.Count; i++)
        {
            WriteNoteChange(note);
        }

        FlushNoteChange();
        // a note changed inside the list does not mark it dirty, so re-assign to emit a change notification.
        notes.Value = notes.Value;
    }

    /// <summary>
    /// Compares note x against note y as spans from start up to, but not including, start plus
    /// length.
    /// </summary>
    public struct NoteComparison
    {
        public NoteOverlap overlap;
        public int a;// note x start
        public int b;// note x end
        public int c;// note y start
        public int d;// note y end
        public NoteComparison(Note x, Note y)
        {
            a = x.start;
            b = x.start + x.length;
            c = y.start;
            d = y.start + y.length;

            overlap = NoteOverlap.None;
            // Spans that only touch do not overlap. For example, x from 0 to 240 and y from 240 to
            // 480 give b equal to c, so the result is None.
            if (a >= d || b <= c)
            {
                overlap = NoteOverlap.None;
            }
            else
            {
                // Equal starts count as Same whatever the ends are.
                if (a == c)
                {
                    overlap = NoteOverlap.Same;
                }
                else if (a > c && b < d)
                {
                    overlap = NoteOverlap.Intersect;
                }
                else if (a <= c && b >= d)
                {
                    overlap = NoteOverlap.All;
                }
                else if (a > c && b >= d)
                {
                    // For example, x from 240 to 480 against y from 0 to 360 starts inside y and
                    // ends past it, which gives End.
                    overlap = NoteOverlap.End;
                }
                else if (a <= c && b > c)
                {
                    // For example, x from 0 to 240 against y from 120 to 480 starts before y and
                    // ends inside it, which gives Begin.
                    overlap = NoteOverlap.Begin;
                }

            }
        }
    }

    public enum NoteOverlap
    {
        None,
        Begin,
        End,
        Intersect,
        All,
        Same
    }


    void BeginNoteChange()
    {
        notesToDelete.Clear();
    }
    /// <summary>
    /// Adjusts every other note to make room for the given note. Same deletes the other note and
    /// extends the given note to the longer of the two lengths. Begin moves the other note's start
    /// to the given note's End. End cuts the other note at the given note's start. All deletes the
    /// other note. Intersect cuts the other note at the given note's start and adds a new note
    /// covering the rest after the given note's End.
    /// </summary>
    void WriteNoteChange(Note note)
    {
        for (int i = 0; i < notes.Count; i++)
        {
            var other = notes[i];
            if (note == other)
            {
                continue;
            }

            // A = note
            // B = track note
            var A = new NoteComparison(note, other);
            switch (A.overlap)
            {
                case NoteOverlap.Same:
                    notesToDelete.Add(other);
                    if (note.length < other.length)
                    {
                        note.length = other.length;
                    }
                    break;
                case NoteOverlap.None:
                    break;
                case NoteOverlap.Begin:
                    {
                        // For example, the other note spans 120 to 480 and the new note spans 0 to
                        // 240. The other note then starts at 240 with a length of 240, keeping its
                        // old end.
                        var end = other.End;
                        other.start = note.End;
                        other.length = end - other.start;
                        break;
                    }
                case NoteOverlap.End:
                    other.length = note.start - other.start;
                    break;
                case NoteOverlap.Intersect:
                    {
                        var otherLen = other.length;
                        other.length = (note.start - other.start);
                        int noteEndTick = note.End;
                        // This value is the length of the part of the other note left after the
                        // given note's end, not a start tick.
                        int otherNewStart = other.start + otherLen - noteEndTick;
                        AddNote(other.midi, noteEndTick, otherNewStart);
                    }
                    break;
                case NoteOverlap.All:
                    notesToDelete.Add(other);
                    break;
            }
        }
    }

    void FlushNoteChange()
    {
        // Each collected note is removed from the list and then destroyed.
        for (int i = notesToDelete.Count - 1; i >= 0; i--)
        {
            DeleteNote(notesToDelete[i]);
        }
    }

    /// <summary>
    /// Snapshots pitch, start and length by value. RestoreCachedNotes rebuilds fresh notes from
    /// such a snapshot without any overlap processing and without raising NoteChanged.
    /// </summary>
    public void CacheNotes(List<NoteCacheData> replaceNoteCache)
    {
        replaceNoteCache.Clear();
        for (int i = 0; i < notes.Count; i++)
        {
            var note = notes[i];
            replaceNoteCache.Add(new NoteCacheData(note.midi, note.start, note.length));
        }
    }
    public void RestoreCachedNotes(List<NoteCacheData> replaceNodeCache)
    {
        notes.Clear();
        for (int i = 0; i < replaceNodeCache.Count; i++)
        {
            var cache = replaceNodeCache[i];
            var note = new Note
            {
                midi = cache.midi,
                length = cache.length,
                start = cache.start,
                node = this
            };
            notes.Add(note);
        }
    }

    public void DeleteNote(Note note)
    {
        notes.Remove(note);
        note.Destroy();
    }

    /// <summary>
    /// Scales note starts and lengths by the old meter divided by the new one, rounding each. For
    /// example, going from 4 to 8 halves them, so a start of 480 becomes 240.
    /// </summary>
    private void OnMeterChanged(float meter)
    {
        float factor = lastMeter / meter;
        for (int i = 0; i < notes.Count; i++)
        {
            var note = notes[i];
            note.start = Mathf.RoundToInt(note.start * factor);
            note.length = Mathf.RoundToInt(note.length * factor);
        }
        lastMeter = meter;
    }

    private void OnTileDestroyed(Tile tile)
    {
        // The tile is detached first, so the destroyed tile's bindings and occupant are released
        // before the node's listeners run.
        Tile = null;
        Destroy();
    }

    private void OnTrackIdChanged(int trackId)
    {
        // The event fires before trackID is updated, so handlers that read TrackID still see the
        // old value.
        TrackIDChanged?.Dispatch(this,trackId);
        trackID.Value = trackId;
    }

    public enum Types
    {
        Switch,
        Reverse,
        RPlus,
        State,
        Direction,
        And,
        Generator,
        Wormhole,
        Relay,
        Sync,
        XOR,
        NAND,
        Program
    }

    private List<Pulse> triggeredPulses;
    public static int count;
    private Identity identity;
    private Hub hub;

}
