using MonsterLove.Data;

/// <summary>
/// What a ring-side graphic needs from the edge (or edges) it shows: whether it is playing.
/// Implemented by Edge and by RingEdgeGraphicAdapter, which joins several edges on one side.
/// </summary>
public interface IEdgeGraphicProvider
{
    TickedProperty<bool> Playing { get; }
}
