/*
 * Simulates a counter tile. Each tick with an input pulse decrements count, and the pulse that
 * takes it to zero marks this tile and its outgoing edges. The next pulse wraps the count to
 * startCount - 1, so with startCount 4 the tile fires on every fourth pulse. Values are written
 * with the current tick into count and countPerc and advanced by UpdateTick; SetCount, Reset and
 * Deserialize return both to the start count.
 */
using System.Collections.Generic;
using UnityEngine;
using MonsterLove.Data;

public class TileCountBehaviour : ITileBehaviour, INodeBehaviourNumeric
{
    private GraphManager graphManager;
    private Island island;

    public TileCountBehaviour(Tile tile)
    {
        Tile = tile;
        tile.TileDestroyed += OnTileDestroyed;
        tile.IslandID.Bind(OnIslandChanged);

        graphManager = Main.GetManager<GraphManager>();
    }

    public Tile Tile { get; set; }

    public void Reset(GraphData data)
    {
        SetCount(startCount);
    }

    public bool StartWalk(GraphData data)
    {
        return false;
    }

    private int prevTick = -1;

    public bool Mark(GraphData data)
    {
        // Stops the logic running twice in one tick time; StopWalk clears prevTick so the next
        // walk starts fresh.
        if (prevTick == data.tick.tickTime)
        {
            return Marked;
        }

        prevTick = data.tick.tickTime;

        var anyPulse = false;
        var hub = Tile.Hub;
        var edgesIn = hub.EdgesInput;
        for (var i = 0; i < edgesIn.Count; i++)
        {
            var edgeIn = edgesIn[i];
            if (edgeIn.CheckPulse(hub, false))
            {
                anyPulse = true;
                break;

            }
        }

        if (anyPulse)
        {
            var newCount = count.Value - 1;
            // Wraps below zero: with startCount 4, count 0 becomes 3 rather than -1.
            if (newCount < 0)
            {
                newCount = startCount - 1;
            }

            if (newCount == 0)
            {
                Marked = true;

                count.SetValue(newCount, data.tick);
                countPerc.SetValue(newCount, data.tick);
                var edgesOut = Tile.Hub.EdgesOutput;
                for (var i = 0; i < edgesOut.Count; i++)
                {
                    var edgeOut = edgesOut[i];
                    // Edges already pulsing back into this hub are not marked.
                    if (edgeOut.Reverse.CheckPulse(Tile.Hub, false) == false)
                    {
                        edgeOut.Marked = true;
                    }
                }
            }
            else
            {
                count.SetValue(newCount, data.tick);
                countPerc.SetValue(newCount, data.tick);
            }
        }

        return Marked;
    }

    public bool Marked { get; set; }

    public TickedProperty<int> count = new TickedProperty<int>(4);
    public TickedCountAdapter countPerc = new TickedCountAdapter(4, 960);
    public PropertyStore<int> startCount = new PropertyStore<int>(4);

    public void StopWalk(GraphData data)
    {
        // Stopping restores the full count, stamped with the stop tick.
        count.SetValue(startCount, data.tick);
        countPerc.SetValue(startCount, data.tick);
        prevTick = -1;
    }

    public void UpdateTick(Tick tick)
    {
        count.Update(tick);
        countPerc.Update(tick);
    }

    public void SetCount(int count)
    {
        startCount.Value = count;
        // Both properties are reset directly to the new start count, with no tick passed.
        this.count.Reset(count);
        countPerc.Reset(count);
    }

    public TickedProperty<int> Count => count;

    public PropertyStore<int> StartCount => startCount;

    private void OnTileDestroyed(Tile tile)
    {
        tile.TileDestroyed -= OnTileDestroyed;
        tile.IslandID.Unbind(OnIslandChanged);
    }

    private void OnIslandChanged(int islandID)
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
        data.Add("startCount", startCount.Value);
        return data;
    }

    public void Deserialize(object data)
    {
        var jsonObj = (Dictionary<string, object>)data;
        // Expects a boxed int under "startCount"; a missing key or a value of another type throws.
        int newStartCount = (int)jsonObj["startCount"];
        SetCount(newStartCount);
    }
}
