/*
 * Groups placed tiles into islands, which are connected sets of neighbouring tiles that share a
 * track ID, each keyed by an integer ID and backed by a pooled Island. RecordActor picks an island
 * for a new tile: first the selected island, then any same-track neighbour's island, otherwise a
 * fresh ID. It then links the tile to its grid neighbours and merges any same-track islands it now
 * touches. DeleteActor unlinks a tile and, where its removal disconnects same-track neighbours,
 * floods from each one to split the cut-off parts into new islands. GetIsland creates islands on
 * demand and wires them to the graph's kill bus, and DisposeIsland undoes that; the traversal
 * buffers are shared fields that are cleared before each use.
 */
using System.Collections.Generic;
using MonsterLove.Data;
using MonsterLove.Collections;

public class IslandManager : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Observable current island; it is set when the first island appears and cleared when that
    /// island is disposed.
    /// </summary>
    public PropertyStore<Island> selectedIsland = new PropertyStore<Island>(null);

    #region Private Fields
    /// <summary>
    /// An entry lives from its creation in GetIsland until DisposeIsland removes it.
    /// </summary>
    Dictionary<int, Island> islands = new Dictionary<int, Island>();
    ObjectPool<Island> islandPool;

    /// <summary>
    /// Scratch state for TraverseIsland: the set stops revisits across calls, and the list keeps
    /// the tiles reached by the latest pass so they can be reassigned.
    /// </summary>
    HashSet<Tile> cacheVisited = new HashSet<Tile>();
    List<Tile> cacheVisitedList = new List<Tile>();
    /// <summary>
    /// Same-track neighbours of a tile being deleted, collected before its links are cut.
    /// </summary>
    List<Tile> cacheRemoved = new List<Tile>(4);
    /// <summary>
    /// Refilled by TileManager.FindTileNeighbours on each call and shared by RecordActor and
    /// AddTileNeighbours.
    /// </summary>
    List<Tile> neighbours = new List<Tile>(4);

    TileManager tileManager;
    TrackManager trackManager;
    DrawManager drawManager;

    /// <summary>
    /// Highest island ID issued or recorded; because GetNewIslandID pre-increments it, recording
    /// IDs 3 and 7 makes the next new ID 8.
    /// </summary>
    int islandIncrement;
    #endregion

    #region Lifecycle (unity)

    void Awake()
    {
        // Disposed islands go back to this pool and are reused by GetIsland after Reset.
        islandPool = new ObjectPool<Island>(()=>new Island(), 4);

        tileManager = Main.GetManager<TileManager>();
        trackManager = Main.GetManager<TrackManager>();
        drawManager = Main.GetManager<DrawManager>();
    }
    #endregion

    #region Event Handlers

    void OnLevelPreload()
	{
        // Restarts numbering for a level, so the first new island gets ID 1.
        islandIncrement = 0;
	}

    #endregion

    #region Public Methods

    public void RecordActor(Tile tile)
    {
        //try to join existing island by looking at neighbour tiles
        //1. first try to join with selected island
        //2. if failed, join with different island group by same track id
        //3. if failed create new island

        //if island ID is -1, would be list of tiles without islands. if track id -1 then all tiles must be without track also
        
        IActor activeActor = drawManager.activeSelection.Value;
        // With nothing selected this is -1, so the first pass can only match neighbours whose
        // island ID is also -1.
        int selectedIslandID = activeActor != null ? activeActor.IslandID.Value : -1;


        int islandID = -1;
        int trackID = trackManager.GetValidTrackID();

        // When no neighbours are found, both passes are skipped and the tile falls through to a
        // new island.
        if (tileManager.FindTileNeighbours(tile, ref neighbours))
        {
            bool shouldReturn = false;
            for (int i = 0; i < neighbours.Count; i++)
            {
                Tile neighbour = neighbours[i];
                // Example: the selected island is 4, the valid track is 2, and a neighbour is on
                // island 4, track 2, so the tile joins island 4 and the second pass is skipped.
                if (selectedIslandID == neighbour.IslandID.Value && trackID == neighbour.TrackID.Value)
                {
                    islandID = selectedIslandID;
                    shouldReturn = true;
                    UnityEngine.Debug.Log($"New island id set to {islandID} trackID: {trackID}  reason: attached to selected");
                    break;
                }
            }

            if (!shouldReturn)
            {
                // Takes the island of the first neighbour in list order that has the same track,
                // whichever island that is.
                for (int i = 0; i < neighbours.Count; i++)
                {
                    Tile neighbour = neighbours[i];
                    if (trackID == neighbour.TrackID.Value)
                    {
                        islandID = neighbour.IslandID.Value;       //get island ID of neighbour
                        UnityEngine.Debug.Log($"New island id set to {islandID} trackID: {trackID}  reason: attached to different island group from selected");
                        break;
                    }
                }
            }
        }

        // Reached when no neighbour matched, or when the matching neighbour carried a negative
        // island ID.
        if (islandID < 0)
        {
            islandID = GetNewIslandID();
            UnityEngine.Debug.Log($"New island id set to {islandID} trackID: {trackID} reason: new island");
        }

        RecordActor(tile, islandID, trackID);
    }

    /// <summary>
    /// Places a tile on a given island and track, creating the island if it is missing; the other
    /// overload calls it after choosing IDs.
    /// </summary>
    public void RecordActor(Tile tile, int islandID, int trackID)
    {
        tile.IslandID.Value = islandID;
        tile.TrackID.Value = trackID;

        //pool manager needs next available id to be set higher
        islandIncrement = UnityEngine.Mathf.Max(islandIncrement, islandID);

        Island island = GetIsland(islandID, trackID);

        //island stores all tiles belonging to itself
        //need to do that before or island detach detaches edges of tiles with missing islands
        AddTileNeighbours(tile);
        island.Add(tile);

        tile.Island = island;

        // Only the first island to exist becomes selected automatically; SetSelectedIsland ignores
        // a repeat of the same value.
        if (islands.Count == 1) SetSelectedIsland(island);
    }

    public void DeleteActor(Tile tile)
    {
        // Read before unlinking, because splitting moves neighbours to new IDs but leaves the
        // deleted tile on its original island.
        int islandID = tile.IslandID.Value;

        // Unlinking and splitting run while the tile still belongs to its island; after that, the
        // tile is removed from the island its ID names.
        RemoveTileNeighbours(tile);

        Island island;
        if (islands.TryGetValue(islandID, out island))
        {
            island.Remove(tile, out bool changed);
            // When Remove reports a change, the island is torn down and returned to the pool.
            if (changed)
            {
                DisposeIsland(island);
            }
            tile.Island = null;
        }
        else
        {
            UnityEngine.Debug.LogError($"Island assinged to tile does not exist, id: {islandID}");
        }
    }

    /// <summary>
    /// IDs only ever grow within a level; OnLevelPreload resets the counter.
    /// </summary>
    public int GetNewIslandID()
    {
        islandIncrement++;
        return islandIncrement;
    }

    /// <summary>
    /// Returns null for an unknown ID instead of throwing.
    /// </summary>
    public Island FindIslandByID(int islandID)
    {
        Island island;
        if (islands.TryGetValue(islandID, out island))
        {
            return island;
        }
        return null;
    }

    /// <summary>
    /// The store is written only when the value actually differs.
    /// </summary>
    public void SetSelectedIsland(Island island)
    {
        if (selectedIsland.Value != island)
        {
            selectedIsland.Value = island;
        }
    }

    #endregion

    #region Public Properties
    public Dictionary<int, Island> Islands => islands;
    #endregion

    #region Private Methods

    /// <summary>
    /// Returns the existing island for the ID whatever its track; trackID is used only when a new
    /// island is created.
    /// </summary>
    Island GetIsland(int islandID, int trackID)
    {
        Island island;
        if (islands.ContainsKey(islandID))
        {
            island = islands[islandID];
        }
        else
        {
            island = islandPool.GetItem();
            island.Reset(islandID, trackID);

            island.TrackChanged += OnIslandTrackChanged;
            islands.Add(islandID, island);

            //hookup node to kill node
            MessageBus<int> killBus = Main.GetManager<GraphManager>().BusKill;
            // Connects the graph's kill hub to the island's own kill hub; DisposeIsland deletes
            // exactly this edge.
            Main.GetManager<EdgeManager>().AddEdge(killBus.Hub, island.killBus.Hub, Edge.Types.Kill);
        }

        return island;
    }

    /// <summary>
    /// Reverses GetIsland's setup: it removes the kill edge, drops the selection if it points here,
    /// unsubscribes, and returns the island to the pool.
    /// </summary>
    void DisposeIsland(Island island)
    {
        //disconnect node from kill node
        MessageBus<int> killBus = Main.GetManager<GraphManager>().BusKill;
        Main.GetManager<EdgeManager>().DeleteEdge(killBus.Hub, island.killBus.Hub);
        int islandID = island.islandID;
        if (selectedIsland.Value != null && selectedIsland.Value.islandID == islandID)
        {
            SetSelectedIsland(null);
        }

        island.TrackChanged -= OnIslandTrackChanged;
        islands.Remove(islandID);
        // Removed from the dictionary first, so a later GetIsland for this ID builds a fresh
        // island.
        islandPool.ReleaseItem(island);
    }

    /// <summary>
    /// When an island's track changes, floods along same-track links from its first tile and pulls
    /// any reached tile that now matches the island's track but carries another island ID into this
    /// island.
    /// </summary>
    void OnIslandTrackChanged(Island island)
    {
        int ParentIslandID = island.islandID.Value;
        int trackID = island.trackID.Value;


        //go through all tiles of the island as potentially it could land up complitely outside of the island
        //if running under world traffic other connected islands will split into groups before world
        //this code  won't split off original island in that case - group interaction is undefined
        cacheVisited.Clear();
        cacheVisitedList.Clear();
        Tile item = island.tiles[0];
        TraverseIsland(item, cacheVisited, cacheVisitedList);

        for (int i = 0; i < cacheVisitedList.Count; i++)
        {
            Tile n1 = cacheVisitedList[i];
            if (trackID == n1.TrackID.Value && ParentIslandID != n1.IslandID.Value)
            {
                ReassignItem(n1, ParentIslandID);
            }
        }
    }

    /// <summary>
    /// Links the tile to each neighbour in both directions, then merges every differing island that
    /// shares the tile's track into the tile's island.
    /// </summary>
    void AddTileNeighbours(Tile tile)
    {
        if (tileManager.FindTileNeighbours(tile, ref neighbours))
        {
            //join neighbours as connected tiles
            for (int i = 0; i < neighbours.Count; i++)
            {
                Tile neighbour = neighbours[i];
                tile.Neighbours.Add(neighbour);
                neighbour.Neighbours.Add(tile);
            }

            //join islands if track id same
            for (int i = 0; i < tile.Neighbours.Count; i++)
            {
                Tile neighbour = tile.Neighbours[i];
                // Example: the tile is on island 5, track 2, and a neighbour is on island 3, track
                // 2, so every tile of island 3 moves into island 5.
                if (tile.TrackID.Value == neighbour.TrackID.Value && tile.IslandID.Value != neighbour.IslandID.Value)
                {
                    UnityEngine.Debug.LogFormat("Merging islands tile island {0} track {1} n island {2} n track {3} ", tile.IslandID.Value, tile.TrackID.Value, neighbour.IslandID.Value, neighbour.TrackID.Value);
                    MergeIslands(tile.IslandID.Value, neighbour.IslandID.Value);
                }
            }
        }
    }

    void RemoveTileNeighbours(Tile tile)
    {
        cacheRemoved.Clear();
        for (int i = 0; i < tile.Neighbours.Count; i++)
        {
            // Collected before the links below are removed, since the split check needs to know
            // which same-track neighbours were connected through this tile.
            if (tile.TrackID.Value == tile.Neighbours[i].TrackID.Value)
            {
                cacheRemoved.Add(tile.Neighbours[i]);
            }
        }

        // Walks backwards so RemoveAt does not shift entries that have not been visited yet; the
        // reverse link on each neighbour is removed too.
        for (int i = tile.Neighbours.Count - 1; i >= 0; i--)
        {
            tile.Neighbours[i].Neighbours.Remove(tile);
            tile.Neighbours.RemoveAt(i);
        }

        if (cacheRemoved.Count >= 2)
        {
            //removed tile is divider between islands
            //check if graph connectivity is broken in our island
            cacheVisited.Clear();
            cacheVisitedList.Clear();
            Tile item = cacheRemoved[0];
            // Everything reachable from the first neighbour stays on the current island.
            TraverseIsland(item, cacheVisited, cacheVisitedList);
            for (int i = 1; i < cacheRemoved.Count; i++)
            {
                item = cacheRemoved[i];
                // A neighbour the earlier floods did not reach lies in a separate component.
                // Example: if neighbours A, B and C exist and only B and C are still joined, the
                // flood from A misses B, so B and C move to a new ID, and C is then skipped
                // because B's flood already marked it.
                if (!cacheVisited.Contains(item))
                {
                    //this one is seperate, split to new island, repeat until no split is needed 
                    cacheVisitedList.Clear();
                    TraverseIsland(item, cacheVisited, cacheVisitedList);
                    ReassingIsland(cacheVisitedList, GetNewIslandID());
                }
            }
        }
    }

    /// <summary>
    /// Detaches the tile from the island named by its current IslandID, disposing that island if
    /// Remove reports a change, then adds it to the destination island, which is created with the
    /// tile's track if it is missing.
    /// </summary>
    void ReassignItem(Tile item, int destiation)
    {
        Island pool;
        if (islands.TryGetValue(item.IslandID.Value, out pool))
        {
            pool.Remove(item, out bool changed);
            if (changed)
            {
                DisposeIsland(pool);
            }
            item.Island = null;
        }
        else
        {
            UnityEngine.Debug.LogError($"Island assinged to tile does not exist, id: {item.IslandID.Value}");
        }

        Island target = GetIsland(destiation, item.TrackID.Value);
        target.Add(item);
        item.Island = target;
    }

    /// <summary>
    /// Moves every tile of island idB into island idA, walking B's tile list from the end.
    /// </summary>
    void MergeIslands(int idA, int idB)
    {
        Island A = FindIslandByID(idA);
        Island B = FindIslandByID(idB);
        for (int i = B.tiles.Count-1; i >= 0; i--)
        {
            Tile item = B.tiles[i];
            ReassignItem(item, idA);
        }
    }

    /// <summary>
    /// Moves each listed tile to the destination ID; the first move creates that island through
    /// GetIsland.
    /// </summary>
    void ReassingIsland(List<Tile> items, int destination)
    {
        Island poolPrev = items[0].Island;
        Island target = FindIslandByID(destination);
        for (int i = 0; i < items.Count; i++)
        {
            Tile item = items[i];
            ReassignItem(item, destination);
        }
    }

    /// <summary>
    /// Recursive depth-first flood along links between tiles that share a track; recursion depth
    /// grows with the longest path through the island.
    /// </summary>
    void TraverseIsland(Tile tile, HashSet<Tile> visited, List<Tile> visitedList)
    {
        if (!visited.Contains(tile))
        {
            visited.Add(tile);
            visitedList.Add(tile);

            for (int i = 0; i < tile.Neighbours.Count; i++)
            {
                Tile neighbour = tile.Neighbours[i];
                if (tile.TrackID.Value == neighbour.TrackID.Value)
                {
                    TraverseIsland(neighbour, visited, visitedList);
                }
            }
        }
    }

    #endregion
}
