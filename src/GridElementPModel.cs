/*
 * Presentation model for one grid element. It sorts the notes of its nodes into three lists
 * against the parent grid's inclusive note bounds: in range, above range and below range. It also
 * tracks which of its nodes is selected, both locally and globally. OnEnable takes shared settings
 * from the parent grid model, the draw manager and the tone manager, and OnDisable removes the
 * same bindings. SetNodes supplies the node list, rebinds per-node note listeners and picks a
 * local selection. UpdateNoteList rebuilds the three lists whenever a node's notes or the parent's
 * note range change.
 */
using UnityEngine;
using MonsterLove.Data;
using System.Collections.Generic;

public class GridElementPModel : MonoBehaviour
{
    /// <summary>
    /// No list is given here, so code reading nodes.Value either checks for null or runs after
    /// SetNodes.
    /// </summary>
    public PropertyStore<List<Node>> nodes = new PropertyStore<List<Node>>();
    /// <summary>
    /// These three list instances are reused: UpdateNoteList clears and refills them in place, then
    /// assigns them back to their stores.
    /// </summary>
    public PropertyStore<List<Note>> noteList = new PropertyStore<List<Note>>(new List<Note>(16));
    public PropertyStore<List<Note>> noteOutOfBoundsListHigh = new PropertyStore<List<Note>>(new List<Note>(16));
    public PropertyStore<List<Note>> noteOutOfBoundsListLow = new PropertyStore<List<Note>>(new List<Note>(16));
    /// <summary>
    /// selectedNode is this element's own choice among its nodes. selectedNodeGlobal is whatever
    /// the draw manager last reported, which may belong to another element.
    /// </summary>
    public PropertyStore<Node> selectedNode = new PropertyStore<Node>(null);
    public PropertyStore<Node> selectedNodeGlobal = new PropertyStore<Node>(null);
    public PropertyStore<bool> selected = new PropertyStore<bool>(false);
    /// <summary>
    /// focused is true while the globally selected node is one of this element's nodes; SetNodes
    /// and OnDrawSelectedNodeChanged both keep it that way.
    /// </summary>
    public PropertyStore<bool> focused = new PropertyStore<bool>(false);

    public PropertyStore<bool> expertMode = new PropertyStore<bool>(false);
    public PropertyStore<List<int>> noteRange = new PropertyStore<List<int>>(new List<int>(60));
    public PropertyStore<float> meter = new PropertyStore<float>(4f);
    public PropertyStore<float> grain = new PropertyStore<float>(1f);
    public PropertyStore<bool> snapping = new PropertyStore<bool>(true);
    public PropertyStore<Notes> tonic = new PropertyStore<Notes>(Notes.C);

    GridPModel parentModel;
    DrawManager drawManager;
    ToneManager toneManager;

    /// <summary>
    /// Set by AddNote and exposed through MostRecentNote.
    /// </summary>
    Note mostRecent;


    void OnEnable()
    {
        // References are fetched on the first enable and kept across later enables.
        if (parentModel == null) { parentModel = Main.GetView<GridPModel>(); }
        if (drawManager == null) { drawManager = Main.GetManager<DrawManager>(); }
        if (toneManager == null) { toneManager = Main.GetManager<ToneManager>(); }

        // Unlike the other parent settings, noteRange is bound to a handler, because a range
        // change must also rebuild the note lists.
        parentModel.noteRange.Bind(OnNoteRangeChanged);
        parentModel.expertMode.Bind(expertMode);
        parentModel.meter.Bind(meter);
        parentModel.grain.Bind(grain);
        parentModel.snapping.Bind(snapping);

        drawManager.NodeSelected += OnDrawSelectedNodeChanged;
        // Called once directly, so selection and focus reflect the draw manager's current node at
        // enable time and not only after the next event.
        OnDrawSelectedNodeChanged(drawManager.SelectedNode);


        toneManager.tonic.Bind(tonic);
    }

    void OnDisable()
    {
        // Every binding made in OnEnable is undone, so a pooled element does not pile them up.
        parentModel.noteRange.Unbind(OnNoteRangeChanged);
        parentModel.expertMode.Unbind(expertMode);
        parentModel.meter.Unbind(meter);
        parentModel.grain.Unbind(grain);
        parentModel.snapping.Unbind(snapping);

        drawManager.NodeSelected -= OnDrawSelectedNodeChanged;

        toneManager.tonic.Unbind(tonic);
    }

    /// <summary>
    /// Records the global selection. If the node is one of this element's nodes, it becomes the
    /// local selection silently, so SetSelectedNode does not call drawManager.SetSelected back from
    /// inside this handler.
    /// </summary>
    void OnDrawSelectedNodeChanged(Node node)
    {
        selectedNodeGlobal.Value = node;

        //this node may not belong to this view
        if (nodes == null) { return; }
        if (nodes.Value == null) { return; }
        bool nodeFound = false;
        int c = nodes.Value.Count;
        for (int i = 0; i < c; i++)
        {
            if (node == nodes.Value[i])
            {
                nodeFound = true;
                SetSelectedNode(nodes.Value[i], true);
                break;
            }
        }
        if (nodeFound != focused.Value)
        {
            focused.Value = nodeFound;
        }
    }

    /// <summary>
    /// UpdateNoteList reads the bounds from parentModel.noteRangeMin and noteRangeMax, not from the
    /// list passed in; that list is only stored afterwards.
    /// </summary>
    void OnNoteRangeChanged(List<int> noteRange)
    {
        if (nodes.Value != null)
        {
            UpdateNoteList();
        }

        this.noteRange.Value = noteRange;
    }

    /// <summary>
    /// Note-list listeners on the previous nodes are removed first, so nodes no longer shown stop
    /// causing rebuilds here.
    /// </summary>
    public void SetNodes(List<Node> nodes)
    {
        if (this.nodes.Value != null)
        {
            var oldList = this.nodes.Value;
            int c = oldList.Count;
            for (int i = 0; i < c; i++)
            {
                oldList[i].notes.Unbind(OnNodeNotelistChanged);
            }
        }

        // Assigned before the loop below, because SetSelectedNode searches this.nodes.Value and
        // must find nodes[0] there.
        this.nodes.Value = nodes;

        bool selectedNodeFound = false;
        bool newNodeFocus = false;
        // The argument must not be null; its Count is read without a check.
        int count = nodes.Count;
        for (int i = 0; i < count; i++)
        {
            nodes[i].notes.Bind(OnNodeNotelistChanged);

            if (nodes[i] == selectedNode.Value) { selectedNodeFound = true; }
            if (nodes[i] == selectedNodeGlobal.Value) { newNodeFocus = true; }
        }
        // Example: if the old selection is not among three new nodes, nodes[0] is selected
        // silently. With an empty list, the selection becomes null.
        if (!selectedNodeFound)
        {
            if (nodes.Count > 0) { SetSelectedNode(nodes[0], true); }
            else { selectedNode.Value = null; }
        }

        focused.Value = newNodeFocus;

        UpdateNoteList();
    }

    /// <summary>
    /// The node must be in nodes.Value; otherwise an error is logged and the selection is left as
    /// it was. When silent, only the store is written. Otherwise the note lists are rebuilt and the
    /// draw manager is told.
    /// </summary>
    public void SetSelectedNode(Node node, bool silent = false)
    {
        var list = nodes.Value;
        bool nodeFound = false;
        for (int i = 0; i < list.Count; i++)
        {
            if (node == list[i])
            {
                nodeFound = true;
                break;
            }
        }

        //just a sanity check incase something else has selected it..
        if (!nodeFound)
        {
            Debug.LogError("Something is trying to select node ID " + (node != null ? node.uid : "null") + " that doesn't belong in this element " + gameObject.GetInstanceID() + " This is unintended behaviour, but mostly a harmless error");
            return;
        }

        selectedNode.Value = node;

        if (!silent)
        {
            UpdateNoteList();
            drawManager.SetSelected(node);
        }
    }

    void OnNodeNotelistChanged(PropertyList<Note> notes)
    {
        UpdateNoteList();
    }

    /// <summary>
    /// Every note of every node lands in exactly one list, with both bounds inclusive. With noteMin
    /// 48 and noteMax 72, midi 48, 60 and 72 go to noteList, 40 goes to the low list and 80 goes to
    /// the high list.
    /// </summary>
    void UpdateNoteList()
    {
        var nodes = this.nodes.Value;
        int noteMin = parentModel.noteRangeMin.Value;
        int noteMax = parentModel.noteRangeMax.Value;
        List<Note> midiNoteList = noteList.Value;
        List<Note> overBoundsNoteList = noteOutOfBoundsListHigh.Value;
        List<Note> underBoundsNoteList = noteOutOfBoundsListLow.Value;

        midiNoteList.Clear();
        overBoundsNoteList.Clear();
        underBoundsNoteList.Clear();

        int c = nodes.Count;
        for (int i = 0; i < c; i++)
        {
            var node = nodes[i];
            int notesCount = node.notes.Count;

            for (int j = 0; j < notesCount; j++)
            {
                var note = node.notes[j];

                //Check to see if we're in bounds
                if (note.midi >= noteMin && note.midi <= noteMax)
                {
                    midiNoteList.Add(note);
                }
                else if (note.midi < noteMin)
                {
                    underBoundsNoteList.Add(note);
                }
                else if (note.midi > noteMax)
                {
                    overBoundsNoteList.Add(note);
                }
            }
        }

        noteList.Value = midiNoteList;
        noteOutOfBoundsListHigh.Value = overBoundsNoteList;
        noteOutOfBoundsListLow.Value = underBoundsNoteList;
    }

    public void AddNote(int midi, int start, int length)
    {
        // Falls back to the first node when nothing is selected, so at least one node must exist.
        // The node that received the note is then reported to the draw manager as selected.
        var node = selectedNode.Value ?? nodes.Value[0];
        mostRecent = node.AddNote(midi, start, length);
        drawManager.SetSelected(node);
    }

    public Note MostRecentNote
    {
        get
        {
            return mostRecent;
        }
    }

    /// <summary>
    /// Deletion and modification go through the note's own node rather than the selected node, so a
    /// note in any node of the element can be edited.
    /// </summary>
    public void DeleteNote(Note data)
    {
        data.node.DeleteNote(data);
    }

    public void ModifyNote(Note note, int lengthTicks)
    {
        note.node.ModifyNote(note, lengthTicks);
    }

    /// <summary>
    /// Y placement is delegated to the parent grid model, which owns the note range.
    /// </summary>
    public int NoteToYIndex(int midi)
    {
        return parentModel.NoteToYIndex(midi);
    }
}
