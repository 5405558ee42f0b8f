/// <summary>
/// The type-specific graphic of a tile, attached to the tile it shows and told of clicks and rubs.
/// </summary>
public interface ITileGraphic
{
    ITileBehaviour TileBehaviour { get; }

    void OnAttach(Tile tile);
    void OnRemove(Tile tile);
    void OnClicked();
    void OnRub();
}
