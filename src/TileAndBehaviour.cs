using UnityEngine;
using MonsterLove.Data;

/// <summary>
/// Makes a tile act as an AND gate. Mark counts the input edges that carry a pulse into the tile's
/// hub and publishes whether at least one, and at least two, are present. It fires only at two or
/// more, marking outputs that have no reverse pulse into the hub. With fewer than two, the last
/// pulse found is flagged as Blocked. StartWalk marks every output. Node returns null, its setter
/// discards the value, and serialization returns null.
/// </summary>
class TileAndBehaviour : INodeBehaviour, ITileBehaviour, ISerializable
{
    int count = 0;
    bool doMark;

    /// <summary>
    /// Public so the tile graphic can bind to the percentage values of these adapters.
    /// </summary>
    public TickedPropBoolAdapter hasFirstInput = new TickedPropBoolAdapter(960);
    public TickedPropBoolAdapter hasSecondInput = new TickedPropBoolAdapter(960);

    int duration = 960;

    public TileAndBehaviour(Tile tile)
    {
        this.Tile = tile;
    }

    public bool Marked { get; set; }

    public Tile Tile { get; set; }

    public void Reset(GraphData data)
    {
        hasFirstInput.Reset();
        hasSecondInput.Reset();
    }

    public bool StartWalk(GraphData state)
    {
        bool walked = false;
        foreach(Edge e in Tile.Hub.EdgesOutput)
        {
            e.Marked = true;
            walked = true;
        }
        // Returns false when the hub has no output edges, and true otherwise.
        return walked;
    }

    public bool Mark(GraphData state)
    {
        count = 0;

        // Holds the last pulse that CheckPulse reported. With one input pulsing, this is the
        // waiting pulse that gets flagged.
        Pulse blocked = null;

        for (int i = 0; i < Tile.Hub.EdgesInput.Count; i++)
        {
            Pulse hit;
            if(Tile.Hub.EdgesInput[i].CheckPulse(this.Tile.Hub, out hit))
            {
                blocked = hit;
                count++; 
            }
        }

        hasFirstInput.SetValue(count >= 1, state.tick);
        hasSecondInput.SetValue(count >= 2, state.tick);

        // The adapters are updated inside Mark as well, so the new values take effect on this
        // tick.
        hasFirstInput.Update(state.tick);
        hasSecondInput.Update(state.tick);

        Marked = false;

        // Trace: one pulsing input sets hasFirstInput true and hasSecondInput false, blocks that
        // pulse, and returns false. Two pulsing inputs set both flags and fire.
        if (count < 2)
        {
            if(count == 1 && Main.DebugGraph)
                Debug.LogFormat("{0}_AND FAILED delta {1} {2} ", state.tick.tickTime, state.deltaTicks, Tile.instance.name);
            
            if (blocked != null)
            {
                blocked.Blocked = true;
            }
            return false;
        }

        for (int i = 0; i < Tile.Hub.EdgesOutput.Count; i++)
        {
            if(!Tile.Hub.EdgesOutput[i].Reverse.CheckPulse(this.Tile.Hub))
            {
                Tile.Hub.EdgesOutput[i].Marked = true;
            }
        }

        Marked = true;
        return true;
    }

    public void StopWalk(GraphData data)
    {
        hasFirstInput.SetValue(false, data.tick);
        hasSecondInput.SetValue(false, data.tick);
    }

    public void UpdateTick(Tick tick)
    {
        hasFirstInput.Update(tick);
        hasSecondInput.Update(tick);
    }
 

    public Node Node { get => null; set {} }

    public object Serialize(){ return null; }
    public void Deserialize(object data) {}
}
