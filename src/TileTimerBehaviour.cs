/*
 * Node behaviour for a timer tile. A pulse on an input arms it, and it then counts down startCount
 * units of 960 ticks. When time runs out it disarms, starts its cooldown and marks its output
 * edges. Progress is published through ticked properties that UpdateTick advances before raising
 * Updated, and TicksRemaining reports the ticks left and whether the timer is armed.
 */
using System.Collections.Generic;

public class TileTimerBehaviour : ITileBehaviour, ISerializable, INodeBehaviour, INodeBehaviourNumeric, INodeBehaviourTimed
{
	Island island;
	public bool Marked { get; set; }

	public MonsterLove.Data.TickedProperty<bool> bitOn = new MonsterLove.Data.TickedProperty<bool>(false);
	public MonsterLove.Data.PropertyStore<int> startCount = new MonsterLove.Data.PropertyStore<int>(4);
	public MonsterLove.Data.TickedProperty<int> count = new MonsterLove.Data.TickedProperty<int>(4);
	public MonsterLove.Data.TickedProperty<float> perc = new MonsterLove.Data.TickedProperty<float>(1f);
	public MonsterLove.Data.TickedPropBoolAdapter cooldown = new MonsterLove.Data.TickedPropBoolAdapter(960);

	public TileTimerBehaviour(Tile tile)
	{
		Tile = tile;
		tile.TileDestroyed += OnTileDestroyed;
		tile.IslandID.Bind(OnIslandChanged);
	}

	public Tile Tile { get; set; }

	public void Reset(GraphData data)
	{
		Reset();
	}

	void Reset()
	{
		bitOn.Reset(false);
		count.Reset(0);
		perc.Reset(1f);
		cooldown.Reset();

		timeout = int.MaxValue;
		ticksRemain = 0;
	}

	public bool StartWalk(GraphData data)
	{
		return false;
	}

	/// <summary>
	/// Mark runs its body at most once per tick; StopWalk sets this back to -1 so the next walk is
	/// not skipped.
	/// </summary>
	private int prevTick = -1;
	/// <summary>
	/// Tick at which an armed timer fires; int.MaxValue while idle.
	/// </summary>
	private int timeout = int.MaxValue;
	public bool Mark(GraphData data)
	{
		if (prevTick == data.tick.tickTime)
		{
			return Marked;
		}
		prevTick = data.tick.tickTime;

		bool pulsed = false;
		var hub = Tile.Hub;

		var edgesIn = hub.EdgesInput;
		for (int i = 0; i < edgesIn.Count; i++)
		{
			var edge = edgesIn[i];

			if (edge.CheckPulse(hub, false))
			{
				pulsed = true;
				break;
			}
		}

		if (bitOn.Value)
		{
			ticksRemain = timeout - data.tick.tickTime;

			var ticksPerTile = 960f;
			var tilesTimed = startCount.Value;
			var ticksTotal = ticksPerTile * tilesTimed;

			// Example: with startCount 4 armed at tick 1000, timeout is 4840. At tick 2000, 2840
			// of 3840 ticks remain, so percent is about 0.74 and count is ceil(2.96) = 3.
			var percent = ticksRemain / ticksTotal;
			var count =  (int)UnityEngine.Mathf.CeilToInt(percent * tilesTimed);

			perc.SetValue(percent, data.tick);
			this.count.SetValue(count, data.tick);

			if (timeout <= data.tick.tickTime)
			{
				bitOn.SetValue(false, data.tick);
				this.cooldown.SetValue(true, data.tick);
				Marked = true;

				var edges = Tile.Hub.EdgesOutput;

				for (int i = 0; i < edges.Count; i++)
				{
					var edge = edges[i];

					// Skips any output whose Reverse edge is pulsing into this hub; every other
					// output is marked.
					if (edge.Reverse.CheckPulse(Tile.Hub, false))
					{
						continue;
					}
					else
					{
						edge.Marked = true;
					}
				}
			}
		}

		// Arming is checked after the firing step and only while not armed, so pulses during a
		// countdown do not restart it.
		if (!bitOn.Value && pulsed)
		{
			bitOn.SetValue(true, data.tick);
			ticksRemain = startCount.Value * 960;
			timeout = data.tick.tickTime + ticksRemain;
		}

		return Marked;
	}

	public void StopWalk(GraphData data)
	{
		count.SetValue(0, data.tick);
		bitOn.SetValue(false, data.tick);
		perc.SetValue(1f, data.tick);
		cooldown.SetValue(true, data.tick);
		prevTick = -1;
	}

	public void UpdateTick(Tick tick)
	{
		count.Update(tick);
		perc.Update(tick);
		bitOn.Update(tick);
		cooldown.Update(tick);

		Updated.Dispatch(tick);
	}

	public MonsterLove.Data.TickedProperty<int> Count => count;
	public MonsterLove.Data.PropertyStore<int> StartCount => startCount;

	public event System.Action<Tick> Updated;

	/// <summary>
	/// Changing the start count resets all progress; Deserialize restores startValue through here.
	/// </summary>
	public void SetCount(int count)
	{
		startCount.Value = count;
		Reset();
	}

	void OnTileDestroyed(Tile tile)
	{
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

	public object Serialize()
	{
		var data = new Dictionary<string, object>();

		data.Add("startValue", startCount.Value);
		return data;
	}

	public void Deserialize(object data)
	{
		var startValue = (int)((Dictionary<string, object>) data)["startValue"];
		SetCount(startValue);
	}

	int ticksRemain = 0;
	public TicksRemaining TicksRemaining()
	{
		return new TicksRemaining()
		{
			ticks = ticksRemain,
			armed = bitOn.Value
		};
	}
}
