/*
 * Node behaviour for a sync tile that latches when a pulse reaches it and stays latched until
 * another sync message arrives or the walk stops. It is joined to a sync bus hub by a Virtual edge
 * and registers a filter on the bus mask under its trigger key, moving the filter whenever
 * triggerID changes. It also keeps a Kill edge from its hub to its current island's kill bus. Each
 * Mark may unlatch it, then updates the countdown to the next queued message and runs StartWalk.
 */
using System;
using System.Collections.Generic;
using Object = System.Object;

public class TileSyncBehaviour : ITileBehaviour, ISerializable, INodeBehaviour, INodeBehaviourFiltered<string>, INodeBehaviourTrigger
{
	Func<Hub, Hub, Edge.Types, Edge> addEdgeFunc;
	Action<Hub, Hub> deleteEdgeFunc;
	Island island;
	MessageBusSync busSync;
	public bool Marked { get; set; }

	/// <summary>
	/// The edge and the filter are only added when addEdgeFunc is given; the edge runs from the bus
	/// hub to this tile's hub.
	/// </summary>
	public TileSyncBehaviour(Tile tile, MessageBusSync syncBus, Func<Hub, Hub, Edge.Types, Edge> addEdgeFunc, Action<Hub, Hub> deleteEdgeFunc)
	{
		Tile = tile;
		tile.TileDestroyed += OnTileDestroyed;
		tile.IslandID.Bind(OnIslandChanged);

		this.busSync = syncBus;

		this.addEdgeFunc = addEdgeFunc;
		this.deleteEdgeFunc = deleteEdgeFunc;
		if (addEdgeFunc != null)
		{
			addEdgeFunc(syncBus.Hub, tile.Hub, Edge.Types.Virtual);
			syncBus.Mask.AddFilter(this, Key);
		}

		triggerID.Bind(OnTriggerChanged);
	}

	/// <summary>
	/// Key the filter is currently registered under. It starts equal to triggerID's default, so the
	/// first change removes the right entry.
	/// </summary>
	private string cachedID = "A";
	void OnTriggerChanged(string id)
	{
		busSync.Mask.RemoveFilter(this, cachedID);
		cachedID = id;
		busSync.Mask.AddFilter(this, id);
	}

	public MonsterLove.Data.PropertyStore<string> triggerID = new MonsterLove.Data.PropertyStore<string>("A");
	public MonsterLove.Data.PropertyStore<bool> latched = new MonsterLove.Data.PropertyStore<bool>(false);
	public MonsterLove.Data.PropertyStore<bool> playing = new MonsterLove.Data.PropertyStore<bool>(false);
	public MonsterLove.Data.PropertyStore<float> countdown = new MonsterLove.Data.PropertyStore<float>(0f);
	MonsterLove.Data.PropertyStore<bool> shielded = new MonsterLove.Data.PropertyStore<bool>(false);

	public Tile Tile { get; set; }

	public void Reset(GraphData data)
	{
		latched.Value = false;
	}

	/// <summary>
	/// Tick on which the latch was set, or -1 outside a walk; Mark compares against it so a message
	/// on that same tick does not unlatch.
	/// </summary>
	int startTick = -1;
	public bool StartWalk(GraphData data)
	{
		if (latched.Value)
		{
			return false;
		}

		for (int i = 0; i < Tile.Hub.EdgesInput.Count; i++)
		{
			var edge = Tile.Hub.EdgesInput[i];
			if (edge.Marked)
			{
				Marked = true;
			}
		}

		if (Marked)
		{
			latched.Value = true;

			var edges = Tile.Hub.EdgesOutput;
			for (int i = 0; i < edges.Count; i++)
			{
				edges[i].Marked = true;
			}
			startTick = data.tick.tickTime;
		}

		return Marked;
	}

	public bool Mark(GraphData data)
	{
		if (latched.Value && busSync.Count > 0 && busSync.Mask.HasAnyOtherMessage(triggerID.Value))
		{
			//we got another message - unlock;

			if (data.tick.tickTime != startTick)
			{
				//cancel the unlock if it happened on this tick
				latched.Value = false;

				for (int i = 0; i < Tile.Hub.KillOut.Count; i++)
				{
					Tile.Hub.KillOut[i].Marked = true;
				}
			}
		}

		if (busSync.HasQueuedMessage(triggerID.Value, out var ticks))
		{
			// Converts the queued ticks into 960-tick units. For example, 1200 ticks is 1.25,
			// which rounds up to 2, so countdown is 0.75; exactly 960 ticks gives 0.
			var count = ticks / 960f;
			var upper = UnityEngine.Mathf.Ceil(count);
			countdown.Value = upper - count;
		}
		else
		{
			countdown.Value = 0f;
		}
		
		StartWalk(data);
		return Marked;
	}

	public void StopWalk(GraphData data)
	{
		playing.Value = false;
		startTick = -1;
		latched.Value = false;
	}

	public void UpdateTick(Tick tick)
	{
		//nothing needed here
	}

	void OnTileDestroyed(Tile tile)
	{
		tile.TileDestroyed -= OnTileDestroyed;
		tile.IslandID.Unbind(OnIslandChanged);
		
		if (deleteEdgeFunc != null)
		{
			deleteEdgeFunc(busSync.Hub, tile.Hub);
		}

		busSync.Mask.RemoveFilter(this, triggerID.Value);
	}

	void OnIslandChanged(int islandID)
	{
		// The old island is still in the field here, so its Kill edge is removed before island is
		// reassigned.
		if (island != null && deleteEdgeFunc != null)
		{
			deleteEdgeFunc(Tile.Hub, island.killBus.Hub);
		}


		island = Tile.Island;
		if (island != null && addEdgeFunc != null)
		{
			addEdgeFunc(Tile.Hub, island.killBus.Hub, Edge.Types.Kill);
		}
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

	public bool CanBeShielded => true;

	public MonsterLove.Data.PropertyStore<bool> Shielded => shielded;

	public MonsterLove.Data.PropertyStore<string> TriggerID => triggerID;

	public object Serialize()
	{
		var data = new Dictionary<string, object>();

		data.Add("triggerID", triggerID.Value);
		data.Add("shielded", shielded.Value);
		return data;
	}

	public void Deserialize(object data)
	{
		var dict = (Dictionary<string, object>) data;

		// Assigning Key goes through triggerID, so OnTriggerChanged moves the bus filter. Data
		// without a shielded entry leaves shielded unchanged.
		Key = (string)dict["triggerID"];
		if (dict.ContainsKey("shielded"))
		{
			shielded.Value = (bool)dict["shielded"];
		}
	}
}
