/*
 * Keeps the tiles of one island along with its id and track, each in an observable property store.
 * It also owns a kill bus whose hub is driven by a KillBusBehaviour. Reset reassigns both ids and
 * removes every tile; SetTrackID announces a track change through TrackChanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class Island {
    public MonsterLove.Data.PropertyStore<int> islandID = new MonsterLove.Data.PropertyStore<int>(-1);
    public MonsterLove.Data.PropertyStore<int> trackID = new MonsterLove.Data.PropertyStore<int>(0);
    public List<Tile> tiles = new List<Tile>();
    
    public MessageBus<int> killBus = new MessageBus<int>();
    
    public List<IActor> startItems = new List<IActor>();

    public event System.Action<Island> TrackChanged;

    /// <summary>
    /// Gives the kill bus its kind and attaches a behaviour bound to that same bus.
    /// </summary>
    public Island() {
        killBus.Kind = BusTypes.Kill;
        killBus.Hub.Behaviour = new KillBusBehaviour(killBus);
    }

    public void Reset(int islandID, int track) {
        this.islandID.Value = islandID;
        trackID.Value = track;
        // Iterates backwards so that removing tiles does not shift the ones still to be visited.
        for (int i = tiles.Count - 1; i >= 0; i--) {
            Remove(tiles[i], out _);
        }
        tiles.Clear();
    }

    public void Add(Tile actor) {
        Tile tile = actor.GetActorAs<Tile>();
        tiles.Add(tile);
    }

    /// <summary>
    /// expired turns true when this removal leaves the island with no tiles.
    /// </summary>
    public void Remove(Tile actor, out bool expired) {
        Tile tile = actor.GetActorAs<Tile>();
        tiles.Remove(actor);
        expired = tiles.Count < 1;
    }

    /// <summary>
    /// The store is updated before TrackChanged fires, so listeners read the new track.
    /// </summary>
    public void SetTrackID(int id) {
        trackID.Value = id;
        TrackChanged.Dispatch(this);
    }
}
