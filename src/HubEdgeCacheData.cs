using UnityEngine;

/// <summary>
/// One edge of a hub remembered by the cell at its far end, its direction and type, so the edge can be
/// made again after the actor is replaced.
/// </summary>
public struct HubEdgeCacheData
{
    public Vector3 cellPos;
    public bool input;
    public Edge.Types edgeType;
}
