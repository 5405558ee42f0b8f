using UnityEngine;

/// <summary>
/// A graphic that decides where an edge meets its actor (instead of the actor's root position).
/// </summary>
public interface IEdgeAnchorProvider
{
    Vector3 GetEdgeAnchor(Edge edge);
}
