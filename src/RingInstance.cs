/*
 * Draws up to four ring segments around a hub, one per compass bearing, choosing each segment's
 * prefab from the hub's non-virtual output and input edges. SetHub subscribes to the hub's Changed
 * and Destroyed events, and SetHub and both handlers call UpdateEdges. UpdateEdges rebuilds the
 * per-bearing ring types and hands them to Redraw, which releases and respawns pooled objects only
 * for bearings whose type differs from the previous update. Awake must run before SetHub, because
 * UpdateEdges writes into the edge stores Awake creates.
 */
using System;
using UnityEngine;

using MonsterLove.Data;

public class RingInstance : MonoBehaviour
{
    public GameObject graphicRing;
	public GameObject graphicIn;
	public GameObject graphicOut;
	public GameObject graphicInstantIn;
	public GameObject graphicInstantOut;
    public GameObject graphicSlotted;
    public Material materialStatic;
    public Material materialRunning;

    public PropertyStore<Hub> hubProp = new PropertyStore<Hub>();

    Hub hub;
    /// <summary>
    /// Holds the ring types from the previous update so Redraw can tell which bearings changed;
    /// every array here has West + 1 = 4 slots, indexed by Bearing.
    /// </summary>
    RingType[] dataBuffer = new RingType[(int)Bearing.West + 1];
    RingType[] data = new RingType[(int)Bearing.West + 1];
    /// <summary>
    /// Never written, so every entry keeps the enum default Nil; it is used to clear all four
    /// segments at once.
    /// </summary>
    RingType[] dataNil = new RingType[(int)Bearing.West + 1];
    /// <summary>
    /// Per-bearing store of the edge drawn there; the same store object is given to RingGraphicEdge
    /// on attach and on remove, and only its Value changes between updates.
    /// </summary>
    PropertyStore<IEdgeGraphicProvider>[] edges = new PropertyStore<IEdgeGraphicProvider>[(int)Bearing.West + 1];
    /// <summary>
    /// Pooled objects currently spawned per bearing, or null where nothing is drawn.
    /// </summary>
    GameObject[] instances = new GameObject[(int)Bearing.West + 1];

    public const float RING_TILE_HEIGHT = .2f;

    /// <summary>
    /// The values double as array indices (North 0 to West 3), and the array sizes rely on West
    /// being last.
    /// </summary>
    public enum Bearing
	{
		North,
		East,
		South,
		West
	}

	public enum RingType
	{
		Nil,
		Default,
		Out,
		In,
		InstantOut,
		InstantIn,
        Slotted
	}

    void Awake()
    {
        for (int i = 0; i <= (int)Bearing.West; i++)
        {
            edges[i] = new PropertyStore<IEdgeGraphicProvider>();
        }
    }

    public void SetHub(Hub newHub)
    {
        // Unsubscribing the old hub keeps its later events from updating this ring.
        if (hub != null)
        {
            hub.Changed -= OnHubChanged;
            hub.Destroyed -= OnHubDestroyed;
        }

        hub = newHub;
        hubProp.Value = hub;

        if (hub != null)
        {
            hub.Changed += OnHubChanged;
            hub.Destroyed += OnHubDestroyed;
        }

        UpdateEdges();
    }

    protected void OnHubDestroyed()
    {
        // SetHub(null) already runs UpdateEdges, so this second call finds every bearing Nil in
        // both arrays and Redraw changes nothing.
        SetHub(null);
        UpdateEdges();
    }

	protected void OnHubChanged()
	{
		UpdateEdges();
	}

	protected void UpdateEdges()
	{

		for (int i = 0; i < data.Length; i++)
		{
			// The current state is copied aside before the reset; each bearing then starts as Nil
			// with no hub or as a plain Default ring, and edges below override it.
			dataBuffer[i] = data[i];
			data[i] = (hub == null) ? RingType.Nil : RingType.Default;
			edges[i].Value = null;
		}

		if (hub == null)
		{
			// Every entry is Nil here, so GetPrefab returns null for each changed bearing and
			// Redraw skips it before reading hub.CellPosition.
			Redraw(data, dataBuffer);

			return;
		}

        if (hub.Actor.Kind == (Kind)Tile.Types.Map)
        {
            // Map hubs show no ring; data is set to all Nil so the next update compares against an
            // empty ring.
            Array.Copy(dataNil, data, data.Length);
            Redraw(dataNil, dataBuffer);
            return;
        }

		// Output edges are placed by the bearing from HubA toward HubB: Default shows as In,
		// Forward as Out, Instant as InstantOut. If two edges share a bearing, the later one wins,
		// and input edges below override outputs.
		for (int i = 0, m = hub.EdgesOutput.Count; i < m; i++)
		{
			var edge = hub.EdgesOutput[i];
			if (edge.EdgeType == Edge.Types.Virtual)
				continue;

            var direction = GetPosition(edge.HubA, edge.HubB);

            switch (edge.EdgeType)
		    {
		        case Edge.Types.Default: data[(int)direction] = RingType.In; break;
		        case Edge.Types.Forward: data[(int)direction] = RingType.Out; break;
                case Edge.Types.Instant: data[(int)direction] = RingType.InstantOut; break;
                default: data[(int)direction] = RingType.Default; break;
		    }

			edges[(int)direction].Value = edge;
		}

		for (int i = 0, m = hub.EdgesInput.Count; i < m; i++)
		{
			var edge = hub.EdgesInput[i];
			if (edge.EdgeType == Edge.Types.Virtual)
				continue;

            // Input edges use the bearing from HubB toward HubA; Default and Forward both show as
            // In, Instant as InstantIn.
            var direction = GetPosition(edge.HubB, edge.HubA);

		    switch (edge.EdgeType)
		    {
		        case Edge.Types.Default: data[(int)direction] = RingType.In; break;
		        case Edge.Types.Forward: data[(int)direction] = RingType.In; break;
		        case Edge.Types.Instant: data[(int)direction] = RingType.InstantIn; break;
		        default: data[(int)direction] = RingType.Default; break;
		    }

			edges[(int)direction].Value = edge;
		}

		if (hub.Kind == (Kind)Tile.Types.Relay)
		{
			// On Relay hubs, instant edges in either direction are drawn as Slotted.
			MutateInstantEdges(data);
		}
		
        Redraw(data, dataBuffer);
	}

    protected void MutateInstantEdges(RingType[] ringTypes)
    {
        for (var i = 0; i < ringTypes.Length; i++)
        {
            if (ringTypes[i] == RingType.InstantIn)
            {
                ringTypes[i] = RingType.Slotted;
            }
            if (ringTypes[i] == RingType.InstantOut)
            {
                ringTypes[i] = RingType.Slotted;
            }
        }
    }

	/// <summary>
	/// The parameters shadow the fields of the same names. Bearings whose type is unchanged keep
	/// their spawned object untouched.
	/// </summary>
	protected void Redraw(RingType[] data, RingType[] dataBuffer)
	{
		// Draw
		for (int i = 0; i < data.Length; i++)
		{
		    var isChanged = dataBuffer[i] != data[i];
			if (isChanged)
			{
				// Clean up
				if (instances[i] != null)
				{
					var instance = instances[i];
					var renderHub = instance.GetComponent<RingGraphicHub>();
					if (renderHub != null)
					{
						renderHub.OnRemove(this);
					}

					var renderEdge = instance.GetComponent<RingGraphicEdge>();
					if (renderEdge != null)
					{
						renderEdge.OnRemove(edges[i]);
					}

				    // Attached renderer components are told about the removal before the object
				    // returns to the pool.
				    PoolManager.ReleaseObject(instance);
					instances[i] = null;
				}

				var desiredRingType = data[i];

				var prefab = GetPrefab(desiredRingType);

				// A Nil bearing has no prefab, so its slot stays empty after cleanup.
				if (prefab == null)
					continue;
				
				var index = i;

			    var renderPos = CellEntity.TransformCellToWorldTile(hub.CellPosition);
			    // Segments sit RING_TILE_HEIGHT below the tile's world position and keep that
			    // world placement when parented.
			    renderPos -= new Vector3(0, RING_TILE_HEIGHT, 0);

                var renderRot = GetRotation((Bearing)index);

                var spawned = PoolManager.SpawnObject(prefab, renderPos, renderRot);
				spawned.transform.SetParent(transform, true);

				var hubRenderer = spawned.GetComponent<RingGraphicHub>();

				if (hubRenderer != null)
				{
					hubRenderer.OnAttach(this);
				}

				var edgeRenderer = spawned.GetComponent<RingGraphicEdge>();
				if (edgeRenderer != null)
				{
					edgeRenderer.OnAttach(edges[i]);
				}

				instances[i] = spawned;
			}
		}
	}
    
    /// <summary>
    /// The z axis is tested before x, so a diagonal difference such as (1, 0, 1) gives North. For
    /// (-2, 0, 0.5), neither z test passes, x &gt;= 1 fails and x &lt;= -1 gives West. Differences
    /// under 1 on both axes log an error and fall back to North.
    /// </summary>
    public static Bearing GetPosition(Hub hubA, Hub hubB)
    {
        // Grab position difference
        Vector3 dir = (hubB.CellPosition - hubA.CellPosition);

        // Compass it up
        var isN = dir.z >= 1;
        if (isN)
            return Bearing.North;

        var isS = dir.z <= -1;
        if (isS)
            return Bearing.South;

        var isE = dir.x >= 1;
        if (isE)
            return Bearing.East;

        var isW = dir.x <= -1;
        if (isW)
            return Bearing.West;

        Debug.LogErrorFormat("Couldn't find suitable bearing for dir {0} on hub {1}", dir, hubA);

        return Bearing.North;
    }

    /// <summary>
    /// Nil maps to null, which Redraw reads as draw nothing; values outside the enum throw.
    /// </summary>
    protected GameObject GetPrefab(RingType ringType)
    {
        switch (ringType)
		{
            case RingType.Default: return graphicRing;
            case RingType.Out: return graphicOut;
            case RingType.In: return graphicIn;
            case RingType.InstantOut: return graphicInstantOut;
            case RingType.InstantIn: return graphicInstantIn;
            case RingType.Slotted: return graphicSlotted;
            case RingType.Nil: return null;
            default: throw new ArgumentOutOfRangeException("ringType", ringType, "No item mapped");
		}
    }

	/// <summary>
	/// Yaw about the world Y axis: North 0, East 90, South 180, West 270 degrees.
	/// </summary>
	public static Quaternion GetRotation(Bearing bearing)
	{
		var eulerAngles = Vector3.zero;
		switch (bearing)
		{
			case Bearing.North: eulerAngles.y = 0; break;
			case Bearing.East: eulerAngles.y = 90; break;
			case Bearing.South: eulerAngles.y = 180; break;
			case Bearing.West: eulerAngles.y = 270; break;
			default: throw new ArgumentOutOfRangeException("bearing", bearing, null);
		}
		return Quaternion.Euler(eulerAngles);
	}
}
