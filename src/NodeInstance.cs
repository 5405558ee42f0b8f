/*
 * Scene object for one graph node: it follows the node's events, holds a swappable graphic, and
 * keeps its parent and edge stiffness current each frame. Init subscribes to the node's update,
 * trigger, destroy and note events. When the node is destroyed, it unsubscribes, releases the
 * graphic, tears down through NodeManager and destroys itself. The Graphic setter detaches the old
 * graphic and pools it, then attaches the new one by wiring its highlight, core, IActorGraphic
 * components and anchor override. Triggers flagged by TriggerFromAudioThread run on the next
 * Update.
 */
using MonsterLove.Data;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class NodeInstance : MonoBehaviour, IActorInstance
{
    public Node node;
    public float highlightDuration;
    public TextMeshPro infoLabel;

    NodeManager manager;
    GameObject graphic;
    /// <summary>
    /// NodeType at the last injection; Redraw injects again when the node's type differs from it.
    /// </summary>
    Node.Types lastType;
    Highlight highlight;
    NodeCore core;
    IEdgeAnchorProvider edgeAnchorOverride;
    VerletPoint verletPoint;
    /// <summary>
    /// Set by TriggerFromAudioThread and consumed by Update.
    /// </summary>
    bool triggeredFromAudioThread;
    Transform trans;

    /// <summary>
    /// Reused buffer that GetComponents fills on each graphic swap.
    /// </summary>
    List<IActorGraphic> specificGraphics = new List<IActorGraphic>(1);

    public float restHeight;
    public float startHeight;
    public float endHeight;

    //=================
    void Awake()
    {
        verletPoint = GetComponent<VerletPoint>();
        trans = transform;
        trans.localPosition = Vector3.zero;
    }

    internal void TriggerFromAudioThread()
    {
        triggeredFromAudioThread = true;
    }

    void OnEnable()
    {
        manager = Main.GetManager<NodeManager>();
        // Binding here and unbinding in OnDisable ties label visibility to the object being
        // active.
        manager.showInfo.Bind(HandleShowInfoChanged);
    }

    void OnDisable()
    {
        manager.showInfo.Unbind(HandleShowInfoChanged);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.black;
        Gizmos.DrawSphere(transform.position, 0.1f);
    }

    void Update()
    {
        Redraw();

        if (triggeredFromAudioThread)
        {
            // The flag is cleared before Trigger runs, so each flag produces one trigger.
            triggeredFromAudioThread = false;
            node.Trigger();
        }
    }

    //=================

    public void Init(Node node)
    {
        this.node = node;
        node.instance = this;

        // Recorded now so the first Redraw does not inject again.
        lastType = node.NodeType;
        node.Updated += HandleNodeUpdated;
        node.Triggered += HandleNodeTriggered;
        node.NodeDestroyed += HandleNodeDestroyed;
        node.notes.Bind(HandleNoteChanged);

        Vector3 nodePos = node.Cell.WorldPosition;
        transform.position = nodePos;


        // A core exists only while a graphic is attached; it is reset for reuse.
        if (core != null) core.Reset();
    }

    void HandleNodeUpdated()
    {
        SetVirtualPosition(node.Origin);
    }

    void HandleNodeTriggered()
    {
        highlight.Ping();
    }

    void HandleNodeDestroyed(Node node)
    {
        Reset();
    }

    void HandleNoteChanged(PropertyList<Note> notes)
    {
        // Builds text such as "name1, name2, " for each note, followed by the island and track IDs
        // on their own lines; it refreshes only when the notes change.
        string notelist = string.Empty;
        for (int i = 0; i < notes.Count; i++)
        {
            notelist += $"{MidiLookup.NoteNumberToName(notes[i].midi)}, ";
        }

        notelist += string.Format("\nIs. {0}\nTr. {1}", node.IslandID.Value, node.TrackID.Value);
        infoLabel.text = notelist;
    }

    void HandleShowInfoChanged(bool isShown)
    {
        infoLabel.gameObject.SetActive(isShown);
    }

    /// <summary>
    /// Order matters: it unsubscribes first, then the Graphic setter detaches and pools the
    /// graphic, then NodeManager tears down, and finally the GameObject is destroyed.
    /// </summary>
    void Reset()
    {
        node.Updated -= HandleNodeUpdated;
        node.Triggered -= HandleNodeTriggered;
        node.NodeDestroyed -= HandleNodeDestroyed;
        node.notes.Unbind(HandleNoteChanged);

        Graphic = null;

        manager.TearDown(this);

        node = null;
        graphic = null;

        Object.Destroy(gameObject);
    }

    //=================

    public void SetVirtualPosition(Vector3 pos)
    {

    }

    public void SetDragPosition(Vector3 position)
    {
        SetVirtualPosition(position);
    }

    public void OnClicked(bool isInteractableElement)
    {
    }

    public void OnRub()
    {
    }

    /// <summary>
    /// The graphic's anchor provider wins when present; otherwise edges attach at the node's own
    /// position.
    /// </summary>
    public Vector3 GetEdgeAnchorPos(Edge edge)
    {
        if (edgeAnchorOverride != null)
            return edgeAnchorOverride.GetEdgeAnchor(edge);

        return transform.position;
    }

    public void Redraw()
    {
        if (lastType != node.NodeType)
        {
            manager.Inject(this);
            lastType = node.NodeType;
        }

        if (node.Tile != null)
        {
            IActorInstance tileInstance = node.Tile.Instance;
            if (tileInstance != null)
            {
                // Reparents under the tile's transform while keeping the world position.
                transform.SetParent(tileInstance.Transform, true);
            }
        }

        // Update edge weights

        for (int i = 0; i < node.Hub.EdgesAll.Count; i++)
        {
            Edge edge = node.Hub.EdgesAll[i];
            if (edge.Instance != null)
            {
                // Copied from the global setting every frame, so changing it takes effect live on
                // every attached edge.
                edge.Instance.VerletEdge.stiffness = Main.instance.stiffnessEdges;
            }
        }
    }

    //=================

    public float GetVelocity()
    {
        return verletPoint.velocity.magnitude;
    }

    //=================
    #region Properties

    public GameObject Graphic
    {
        get { return graphic; }
        // Swapping runs in two halves: the old graphic's components and core get OnRemove before
        // the graphic is pooled, and the new graphic is parented, sent OnSpawn, and then has its
        // highlight, core and IActorGraphic components attached.
        set
        {
            if (graphic != null)
            {
                graphic.GetComponents<IActorGraphic>(specificGraphics);
                for (int i = 0; i < specificGraphics.Count; i++)
                    specificGraphics[i].OnRemove(node);
                specificGraphics.Clear();

                if (core != null)
                    core.OnRemove(node);

                // DontRequireReceiver means a graphic without a handler raises no error.
                graphic.SendMessage("OnNodeDestroyed", this, SendMessageOptions.DontRequireReceiver);
                PoolManager.ReleaseObject(graphic);

                highlight =  null;
                core = null;
            }

            graphic = value;

            if (graphic != null)
            {
                graphic.transform.parent = transform;
                graphic.transform.localPosition = Vector3.zero;
                graphic.SendMessage("OnSpawn", this, SendMessageOptions.DontRequireReceiver);

                NodeGraphic graphicScript = graphic.GetComponent<NodeGraphic>();
                highlight = graphicScript.highlight;
                highlight.duration = highlightDuration;

                core = graphicScript.Core.GetComponent<NodeCore>();

                // Places the core at the node's horizontal position, at restHeight.
                Vector3 corePos = trans.position;
                corePos.y = restHeight;
                if (core != null)
                {
                    core.transform.position = corePos;
                    core.OnAttach(node);
                }

                graphic.GetComponents<IActorGraphic>(specificGraphics);
                for (int i = 0; i < specificGraphics.Count; i++)
                    specificGraphics[i].OnAttach(node);

                // May be null, in which case GetEdgeAnchorPos falls back to the node's position.
                edgeAnchorOverride = graphic.GetComponent<IEdgeAnchorProvider>();
            }
        }
    }

    public Transform Transform 
    { 
        get 
        {
            // Fetched lazily in case this is read before Awake has cached it.
            if (trans == null)
            {
                trans = GetComponent<Transform>();
            }
            return trans; 
        } 
    }

    public int Index { get { return node.index; } set { node.index = value; } }

    public VerletPoint VerletPoint { get { return verletPoint; } }

    /// <summary>
    /// Numbering is one-based: index 0 gives "Node1".
    /// </summary>
    public string ShortName { get { return "Node" + (Index + 1).ToString(); } }

    public Color Color { get; internal set; }

    public NodeDefinition Definition { get; set; }
    public IActor Actor => node;
    #endregion

    static float getY(int note, float startHeight, float endHeight)
    {
        // Maps MIDI notes 36 to 96 onto the height range, and InverseLerp clamps the result: note
        // 66 gives t = 0.5, the midpoint, and notes below 36 give startHeight.
        float t = Mathf.InverseLerp(36, 96, note);
        return Mathf.Lerp(startHeight, endHeight, t);
    }
}
