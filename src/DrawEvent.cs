using UnityEngine;

/// <summary>
/// One pointer event on the board: the actor it started from, the actor it is over now (either may be
/// null) and the world position.
/// </summary>
public struct DrawEvent
{
    public IActor actorFrom;
    public IActor actorTo;
    public Vector3 position;
}
