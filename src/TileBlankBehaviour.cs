using MonsterLove.Data;

/// <summary>
/// Behaviour for blank tiles that takes no part in the graph. Mark and StartWalk return false,
/// Marked always reads false and discards writes, Node is null, and the reset, stop and tick calls
/// do nothing.
/// </summary>
public class TileBlankBehaviour : ITileBehaviour, ISerializable, INodeBehaviour
{
    public bool Marked { get => false; set {} }
    public TileBlankBehaviour(Tile tile)
    {
        this.Tile = tile;
    }

    public Node Node { get => null; set {} }

    public Tile Tile { get; set; }

    public bool Mark(GraphData data)
    {
        return false;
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

    public object Serialize(){ return null; }
    public void Deserialize(object data) {}
}
