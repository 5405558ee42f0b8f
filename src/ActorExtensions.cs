using MonsterLove.Data;
using MonsterLove.StateMachine;
using UnityEngine;

/// <summary>
/// Type checks that accept null: a null actor is neither a node nor a tile.
/// </summary>
public static class ActorExtensions
{
    public static bool IsNode(this IActor actor)
    {
        if(actor == null) { return false; }
        return actor.ActorType == ActorTypes.Node;
    }

    public static bool IsTile(this IActor actor)
    {
        if(actor == null) { return false; }
        return actor.ActorType == ActorTypes.Tile;
    }

    /// <summary>
    /// Tries to cast to an element of type T. Returns null otherwise
    /// </summary>
    public static T GetActorAs<T>(this IActor actor) where T : class, IActor
    {
        // The cast uses 'as', so an actor of another type gives null instead of throwing.
        return actor as T;
    }
}
