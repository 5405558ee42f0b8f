/// <summary>
/// The main family of a Kind (see Kind.cs). Saved by name; kept under 256 because Kind's hash puts it in the top byte.
/// </summary>
public enum Genus
{
    Nil,
    Node,
    Tile,
    Edge,
    Bus
}
