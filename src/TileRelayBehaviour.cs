/*
 * Forwards a pulse from any input edge to the output edges of the tile's hub, marking each output
 * whose reverse edge is not itself pulsing into the hub. It keeps no state between steps, so its
 * reset, walk, tick and serialization hooks are empty.
 */
using UnityEngine;


/// <summary>
/// Defines the simple functionality of a relay/buffer tile which is to wait for a mark, pass it to the destinations and then reset.
/// </summary>
public class TileRelayBehaviour : ITileBehaviour, ISerializable, INodeBehaviour
{
    public TileRelayBehaviour(Tile tile)
    {
        Tile = tile;
    }


    // ============
    // === Tile ===
    // ============

    public bool Marked { get; set; }
    public Node Node
    {
        get { return null; }
        set { }
    }
    public Tile Tile { get; set; }

    public bool Mark(GraphData data)
    {
        var hub = Tile.Hub;

        bool hasMark = false;

        for (int i = 0; i < hub.EdgesInput.Count; i++)
        {
            hasMark = hub.EdgesInput[i].CheckPulse(hub, false);
            
            if (hasMark)
            {
                break;
            }
        }

        // Marked is cleared first, so a step with no input pulse reports false.
        Marked = false;

        if (!hasMark)
        {
            return false;
        }

        for (int i = 0; i < hub.EdgesOutput.Count; i++)
        {
            // An output is skipped when the same connection already carries a pulse toward this
            // hub.
            if (!hub.EdgesOutput[i].Reverse.CheckPulse(hub, false))
            {
                hub.EdgesOutput[i].Marked = true;
            }
        }

        // Set only after at least one input pulsed and the outputs were marked.
        Marked = true;

        return true;
    }

    public void Reset(GraphData data)
    {
        
    }

    public bool StartWalk(GraphData data)
    {
        return false;
    }

    public void StopWalk(GraphData data)
    {

    }

    public void UpdateTick(Tick tick)
    {

    }


    // ==================
    // === Serializer ===
    // ==================

    public object Serialize()
    {
        return null;
    }

    public void Deserialize(object data)
    {

    }
}
