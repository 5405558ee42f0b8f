/*
 * Behaviour of a trigger tile during a graph walk. It becomes marked when any input edge is
 * marked, then marks all its output edges, and mirrors the result into playing and the latched
 * adapter. The constructor adds a virtual edge from the sync bus hub to the tile's hub and
 * subscribes to the tile's destroy and island events; OnTileDestroyed removes both subscriptions.
 * Only triggerID and shielded are saved and restored.
 */
using MonsterLove.Data;
using System.Collections.Generic;

public class TileTriggerBehaviour : ITileBehaviour, ISerializable, INodeBehaviour, INodeBehaviourFiltered<string>, INodeBehaviourTrigger
{
    public bool Marked { get; set; }
     

    public PropertyStore<string> triggerID = new PropertyStore<string>("A");
    public PropertyStore<bool> playing = new PropertyStore<bool>(false);
    public PropertyStore<float> countdown = new PropertyStore<float>(0f);

    public PropertyStore<bool> shielded = new PropertyStore<bool>(false);

    private Island island;

    public TickedPropBoolAdapter latched = new TickedPropBoolAdapter(960);

    private int startTick = -1;

    public TileTriggerBehaviour(Tile tile, MessageBus<string> syncBus)
    {
        this.Tile = tile;

        tile.TileDestroyed += OnTileDestroyed;

        tile.IslandID.Bind(OnIslandChanged);

        EdgeManager edgeManager = Main.GetManager<EdgeManager>();
        edgeManager.AddEdge(syncBus.Hub, tile.Hub, Edge.Types.Virtual);
    }

    public Tile Tile { get; set; }

    public void Reset(GraphData data)
    {
        latched.Reset();
    }

    public bool StartWalk(GraphData data)
    {
        return Mark(data);
    }

    public bool Mark(GraphData data)
    {
        // This loop only ever sets Marked to true; clearing it is left to callers through its
        // setter.
        for (int i = 0; i < Tile.Hub.EdgesInput.Count; i++)
        {
            if (Tile.Hub.EdgesInput[i].Marked)
            {
                Marked = true;
            }
        }

        if (Marked)
        {
            List<Edge> outputs = Tile.Hub.EdgesOutput;
            for (int i = 0; i < outputs.Count; i++)
            {
                outputs[i].Marked = true;
            }
        }

        playing.Value = Marked;
        // The latch records the playing state at the walk's tick, and UpdateTick then advances it.
        latched.SetValue(playing.Value, data.tick);


        return Marked;
    }

    public void StopWalk(GraphData data)
    {
        // Stopping forces playing and the latch off whatever the edges say.
        playing.Value = false;
        startTick = -1;
        latched.SetValue(false, data.tick);
    }

    public void UpdateTick(Tick tick)
    {
        latched.Update(tick);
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

    public Node Node { get { return null; } set { } }

    /// <summary>
    /// Key is another name for triggerID, so setting either one fires the triggerID bindings.
    /// </summary>
    public string Key { get { return triggerID.Value; } set { triggerID.Value = value; } }

    public PropertyStore<string> TriggerID
    {
        get { return triggerID; }
    }

    public bool CanBeShielded
    {
        get { return true; }
    }

    public PropertyStore<bool> Shielded
    {
        get { return shielded; }
    }

    public object Serialize()
    {
        var dict = new Dictionary<string, object>();
        dict.Add("triggerID", triggerID.Value);
        dict.Add("shielded", shielded.Value);
        return dict;
    }

    public void Deserialize(object data)
    {
        var dict = (Dictionary<string, object>)data;

        // triggerID is required: a missing key or a non-string value throws here.
        triggerID.Value = (string)dict["triggerID"];

        // shielded is optional. Data without it keeps the current value, which is false by
        // default.
        if (dict.ContainsKey("shielded"))
        {
            shielded.Value = (bool)dict["shielded"];
        }
    }
}
