using System;
using MonsterLove.Data;

/// <summary>
/// A piece on the board (a node or a tile): it sits in a cell, owns a hub and belongs to an island and a track.
/// </summary>
public interface IActor : IFindable, IHubOwner
{
    ActorTypes ActorType { get; }
    CellEntity Cell { get; }
    IActorInstance Instance { get; }
    Identity Identity { get; }
    PropertyStore<int> IslandID { get; }
    PropertyStore<int> TrackID { get; }
    Island Island { get; set; }
    bool Locked { get; set; }

    event Action<IActor> ActorDestroyed;
}
