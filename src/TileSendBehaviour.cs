/*
 * Node behaviour for a send tile. It links the tile's hub to a sync bus with a Virtual edge and,
 * in Mark, forwards a pulse arriving on any input edge by marking every output edge. Its trigger
 * key lives in triggerID, the only serialized state. It reports that it cannot be shielded and has
 * no Node.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileSendBehaviour : ITileBehaviour, ISerializable, INodeBehaviour, INodeBehaviourFiltered<string>, INodeBehaviourTrigger
{
	Island island;
	public bool Marked { get; set; }

	public TileSendBehaviour(Tile tile, MessageBus<string> syncBus)
	{
		Tile = tile;
		tile.TileDestroyed += OnTileDestroyed;
		tile.IslandID.Bind(OnIslandChanged);

		// The Virtual edge runs from this tile's hub to the bus hub.
		Main.GetManager<EdgeManager>().AddEdge(tile.Hub, syncBus.Hub, Edge.Types.Virtual);
	}

	public MonsterLove.Data.PropertyStore<string> triggerID = new MonsterLove.Data.PropertyStore<string>("A");
	public MonsterLove.Data.PropertyStore<bool> shielded = new MonsterLove.Data.PropertyStore<bool>(false);

	public Tile Tile { get; set; }

	public void Reset(GraphData data)
	{
		
	}

	public bool StartWalk(GraphData data)
	{
		return false;
	}

	/// <summary>
	/// Stops scanning at the first input whose CheckPulse succeeds. Outputs are marked whenever
	/// Marked is true after the scan; this method sets Marked but never clears it.
	/// </summary>
	public bool Mark(GraphData data)
	{
		var hub = Tile.Hub;

		var edgesIn = hub.EdgesInput;
		for (int i = 0; i < edgesIn.Count; i++)
		{
			var edge = edgesIn[i];

			if (edge.CheckPulse(hub, false))
			{
				Marked = true;
				break;
			}
		}

		if (!Marked)
		{
			return Marked;
		}

		var edgesOut = hub.EdgesOutput;
		for (int i = 0; i < edgesOut.Count; i++)
		{
			var edge = edgesOut[i];
			edge.Marked = true;
		}

		return Marked;
	}

	public void StopWalk(GraphData data)
	{
		
	}

	public void UpdateTick(Tick tick)
	{
		
	}

	void OnTileDestroyed(Tile tile)
	{
		// Undoes both subscriptions made in the constructor.
		tile.TileDestroyed -= OnTileDestroyed;
		tile.IslandID.Unbind(OnIslandChanged);
	}

	void OnIslandChanged(int islandID)
	{
		island = Tile.Island;
	}

	public Node Node
	{
		get { return null; }
		set { }
	}

	public string Key
	{
		get { return triggerID.Value; }
		set { triggerID.Value = value; }
	}

	public MonsterLove.Data.PropertyStore<string> TriggerID => triggerID;

	public bool CanBeShielded => false;

	public MonsterLove.Data.PropertyStore<bool> Shielded => shielded;

	public object Serialize()
	{
		var data = new Dictionary<string, object>();

		data.Add("triggerID", triggerID.Value);
		return data;
	}

	public void Deserialize(object data)
	{
		var dict = (Dictionary<string, object>)data;

		triggerID.Value = (string)dict["triggerID"];
	}
}
