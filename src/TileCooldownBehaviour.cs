/*
 * Simulates a cooldown tile in the tick-driven graph walk. An input pulse arms it, and it then
 * counts down startCount spans of 960 ticks while ignoring its inputs, after which it drops its
 * bit and raises the cooldown flag. Mark does the per-tick logic and writes results into ticked
 * properties with SetValue and the current tick. UpdateTick then advances those properties and
 * raises Updated for the graphic. Mark runs at most once per tick time because of prevTick, and
 * Reset, SetCount and StopWalk return the tile to its idle values.
 */
using System;
using System.Collections.Generic;
using MonsterLove.Data;
using UnityEngine;

public class TileCooldownBehaviour : ITileBehaviour, INodeBehaviourNumeric, INodeBehaviourTimed
{
    public event Action<Tick> Updated;

    public TileCooldownBehaviour(Tile tile)
    {
        Tile = tile;
        tile.TileDestroyed += OnTileDestroyed;
        tile.IslandID.Bind(OnIslandChanged);
    }

    private Island island;

    public Tile Tile { get; set; }

    public void Reset(GraphData data)
    {
        Reset();
    }

    private void Reset()
    {
        bitOn.Reset(false);
        count.Reset(startCount);
        perc.Reset(1f);
        cooldown.Reset();

        timeout = int.MaxValue;
        ticksRemain = 0;
    }

    public bool StartWalk(GraphData data)
    {
        return false;
    }

    private int prevTick = -1;
    private int ticksRemain;
    /// <summary>
    /// Absolute tick time at which the armed countdown ends; int.MaxValue while idle, so the
    /// timeout test cannot pass.
    /// </summary>
    private int timeout = int.MaxValue;

    public bool Mark(GraphData data)
    {
        // Repeated calls within one tick time return the cached Marked and skip the logic;
        // StopWalk sets prevTick to -1 so the next call always runs.
        if (prevTick == data.tick.tickTime)
        {
            return Marked;
        }

        prevTick = data.tick.tickTime;

        // Local copy that gathers this tick's state changes; it is written back to the ticked
        // property once at the end, and only if it differs.
        var bitOn = this.bitOn.Value;
        if (bitOn)
        {
            ticksRemain = timeout - data.tick.tickTime;
            // Fraction of the countdown left, and the number of 960-tick spans it covers rounded
            // up: with startCount 4, 2840 ticks left gives perc 2840 / 3840 ≈ 0.74 and interval
            // ceil(2.96) = 3.
            var perc = ticksRemain / (960f * startCount);
            var interval = Mathf.CeilToInt(perc * startCount);

            this.perc.SetValue(perc, data.tick);
            count.SetValue(interval, data.tick);

            // The disarm falls through to the idle block below, so a pulse arriving on the timeout
            // tick rearms at once.
            if (timeout <= data.tick.tickTime)
            {
                bitOn = false;
                cooldown.SetValue(true, data.tick);
            }
        }

        if (bitOn == false)
        {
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
                bitOn = true;
                timeout = data.tick.tickTime + startCount * 960;

                perc.SetValue(1f, data.tick);
                count.SetValue(startCount, data.tick);

                var edgesOut = Tile.Hub.EdgesOutput;
                for (var i = 0; i < edgesOut.Count; i++)
                {
                    var edgeOut = edgesOut[i];
                    // Only output edges that are not already pulsing back into this hub are
                    // marked.
                    if (edgeOut.Reverse.CheckPulse(Tile.Hub, false) == false)
                    {
                        edgeOut.Marked = true;
                    }
                }

                Marked = true;
            }
        }

        if (this.bitOn.Value != bitOn)
        {
            this.bitOn.SetValue(bitOn, data.tick);
        }

        return Marked;
    }

    public bool Marked { get; set; }

    public TickedProperty<bool> bitOn = new TickedProperty<bool>(false);

    public TickedProperty<int> count = new TickedProperty<int>(4);

    public void StopWalk(GraphData data)
    {
        count.SetValue(startCount, data.tick);
        bitOn.SetValue(false, data.tick);
        perc.SetValue(1f, data.tick);
        cooldown.SetValue(true, data.tick);

        prevTick = -1;
    }

    public PropertyStore<int> startCount = new PropertyStore<int>(4);
    public TickedProperty<float> perc = new TickedProperty<float>(1f);
    public TickedPropBoolAdapter cooldown = new TickedPropBoolAdapter(960);

    public void UpdateTick(Tick tick)
    {
        count.Update(tick);
        perc.Update(tick);
        bitOn.Update(tick);
        cooldown.Update(tick);

        Updated?.Dispatch(tick);
    }

    public TickedProperty<int> Count => count;

    public PropertyStore<int> StartCount => startCount;

    /// <summary>
    /// Changing the start count returns the countdown to idle with the new value.
    /// </summary>
    public void SetCount(int count)
    {
        startCount.Value = count;
        Reset();
    }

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
        data.Add("startValue", startCount.Value);
        return data;
    }

    public void Deserialize(object data)
    {
        var jsonObj = (Dictionary<string, object>)data;
        // Expects a boxed int under "startValue"; a missing key or a value of another type throws.
        int newStartCount = (int)jsonObj["startValue"];
        SetCount(newStartCount);
    }

    public TicksRemaining TicksRemaining()
    {
        // ticks is the count left as of the last armed Mark call; Reset sets it to 0.
        return new TicksRemaining { ticks = ticksRemain, armed = bitOn.Value };
    }
}
