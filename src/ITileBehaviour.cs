/// <summary>
/// The rule of a tile: a node behaviour that knows its tile and saves its own settings.
/// Mark is declared again so a tile behaviour may implement the tile's and the node's Mark apart.
/// </summary>
public interface ITileBehaviour : INodeBehaviour, ISerializable
{
    Tile Tile { get; set; }
    new bool Mark(GraphData data);
}
