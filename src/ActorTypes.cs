/// <summary>
/// Which kind of board piece an IActor is.
/// </summary>
public enum ActorTypes
{
    Node,
    Tile
}
