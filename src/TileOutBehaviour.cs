/*
 * Turns pulses arriving on the tile's input edges into ticked state for the end point: a
 * completion flag, an on flag held for 960 ticks after the last pulse, a latched activation flag,
 * a beat counter and a playing flag. Mark runs on each walk step and sets these with the current
 * tick, UpdateTick advances them, and Reset and StopWalk clear them around a walk. Only the
 * completion flag is saved and restored.
 */
using System.Collections.Generic;
using UnityEngine;
using MonsterLove.Data;


/// <summary>
/// Defines and implements the logic of the end point of the puzzle, the 'cat thing',
/// whatever it is called it's always called the 'tileOut'.
/// 
/// Behaviour is very simple, if it receives marks on it's input it lights up and counts beats.
/// 
/// </summary>
public class TileOutBehaviour : ITileBehaviour, ISerializable, INodeBehaviour
{
    /// <summary>
    /// Subscribes to tile destruction and island changes; OnTileDestroyed removes both
    /// subscriptions again.
    /// </summary>
    public TileOutBehaviour(Tile tile)
    {
        Tile = tile;
        tile.TileDestroyed += OnTileDestroyed;
        tile.IslandID.Bind(OnIslandChanged);
        graphManager = Main.GetManager<GraphManager>();
    }


    // ============
    // === Data ===
    // ============

    public TickedProperty<bool> complete  = new TickedProperty<bool>(false);
    public TickedProperty<bool> isOn      = new TickedProperty<bool>(false);
    public TickedProperty<bool> activated = new TickedProperty<bool>(false);
    public TickedProperty<int> heartbeat  = new TickedProperty<int>(-1);
    public TickedProperty<bool> playing   = new TickedProperty<bool>(false);


    /// <summary>
    /// Tick at which isOn should turn off; -1 after Reset means no pulse has been seen yet.
    /// </summary>
    int isOnTickTimer = -1;
    /// <summary>
    /// Last beat index published to heartbeat, so each beat is sent only once.
    /// </summary>
    int previousBeat = -1;

    GraphManager graphManager;
    Island island;

    public void Reset(GraphData data)
    {
        isOnTickTimer = -1;
        previousBeat = -1;
        complete.Reset(false);
        isOn.Reset(false);
        heartbeat.Reset(-1);
        playing.Reset(false);
    }

    public bool StartWalk(GraphData data)
    {
        return false;
    }

    public bool Mark(GraphData data)
    {
        bool pulse = false;

        var hub = Tile.Hub;
        var edges = hub.EdgesInput;

        for (int i = 0; i < edges.Count; i++)
        {
            if (edges[i].CheckPulse(hub, false))
            {
                pulse = true;
                break;
            }
        }

        if (pulse)
        {
            // Completion is only recorded on a live walk, and once set it stays true until Reset
            // or Deserialize.
            if (data.isLive && !complete.Value)
            {
                complete.SetValue(true, data.tick);
            }

            // Each pulse pushes the off time 960 ticks ahead: a pulse at tickTime 1000 keeps isOn
            // true until tickTime reaches 1960.
            isOnTickTimer = data.tick.tickTime + 960;
        }

        Marked = pulse;


        bool shouldBeOn = isOnTickTimer > data.tick.tickTime;

        if (isOn.Value != shouldBeOn)
        {
            isOn.SetValue(shouldBeOn, data.tick);

            // activated latches on the first time isOn turns true; Reset does not clear it, only
            // OnTileDestroyed does.
            if (shouldBeOn && !activated.Value)
            {
                activated.SetValue(true, data.tick);
            }
        }

        // The beat index is tickTime divided by 960, so tickTime 2000 gives beat 2; previousBeat
        // starts at -1, so the first Mark after Reset publishes a beat for any non-negative tick.
        int beat = Mathf.FloorToInt(data.tick.tickTime / 960);

        if (beat > previousBeat)
        {
            previousBeat = beat;
            heartbeat.SetValue(beat, data.tick);
        }

        if (!playing.Value)
        { 
            playing.SetValue(true, data.tick);
        }

        return Marked;
    }

    public void StopWalk(GraphData data)
    {
        isOn.SetValue(false, data.tick);
        playing.SetValue(false, data.tick);
    }

    public void UpdateTick(Tick tick)
    {
        complete.Update(tick);
        isOn.Update(tick);
        activated.Update(tick);
        playing.Update(tick);
        heartbeat.Update(tick);
    }

    void OnTileDestroyed(Tile tile)
    {
        activated.Reset(false);

        tile.TileDestroyed -= OnTileDestroyed;
        tile.IslandID.Unbind(OnIslandChanged);
    }

    void OnIslandChanged(int islandID)
    {
        island = Tile.Island;
    }


    // ============
    // === Tile ===
    // ============

    public Tile Tile { get; set; }
    public bool Marked { get; set; }

    public Node Node
    {
        get { return null; }
        set { }
    }


    // ==================
    // === Serializer ===
    // ==================

    public object Serialize()
    {
        var data = new Dictionary<string, object>();
        data.Add("complete", complete.Value);
        return data;
    }

    public void Deserialize(object data)
    {
        // Expects the dictionary written by Serialize, with a bool under "complete"; any other
        // shape makes the casts throw.
        bool complete = (bool)((Dictionary<string, object>)data)["complete"];
        this.complete.Reset(complete);
    }
}
