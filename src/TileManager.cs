/*
 * Keeps the scene's tiles in a list, a dictionary by UID and a dictionary by cell position, and
 * keeps these and the island manager in step as tiles are added, moved, destroyed and loaded. The
 * public AddTile overloads convert positions, reject occupied or below-zero cells, build a Tile
 * and pass it to AddTile(Tile, bool). That method spawns a pooled prefab, attaches a behaviour
 * chosen by tile type and registers the tile everywhere. Removal always goes through each tile's
 * TileDestroyed event into OnTileDestroyed, so ClearAll only calls Destroy and relies on that
 * handler to empty the collections. Save and load turn tiles into string-keyed dictionaries and
 * back, and behaviour data is restored only after the tile is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cadence.Tiles;
using DG.Tweening;
using MonsterLove.StateMachine;
using UnityEngine;
using Object = System.Object;

/// <summary>
///     Class for creating and Deleting tiles from the scene
/// </summary>
public class TileManager : MonoBehaviour, ISerializable
{
    public GameObject prefabTile;

    public TileDefinitionCollection tileDefs;

    [NonSerialized]
    public MonsterLove.Data.PropertyStore<bool> showInfo = new MonsterLove.Data.PropertyStore<bool>(false);

    /// <summary>
    /// Update copies this and tileRadius into the static fields each frame, so the static
    /// DefaultEdgeProvider sees inspector changes only from the next Update.
    /// </summary>
    public Vector3 tileOffset;
    public float tileRadius;

    private IslandManager islandManager;

    private List<Tile> tiles = new List<Tile>();

    /// <summary>
    /// Holds only non-Blank tiles, cast to IHubOwner, and is kept in step with tiles by AddTile and
    /// OnTileDestroyed.
    /// </summary>
    private List<IHubOwner> tilesHubOwner = new List<IHubOwner>();

    private Dictionary<string, Tile> tileLookup = new Dictionary<string, Tile>();

    /// <summary>
    /// Keys are cell positions compared with CellEqualityComparer, and each cell holds at most one
    /// tile because Add throws on a duplicate key.
    /// </summary>
    private Dictionary<Vector3, Tile> spatialLookup = new Dictionary<Vector3, Tile>(new CellEqualityComparer());

    private NodeManager nodeManager;
    private GraphManager graphManager;
    private EdgeManager edgeManager;
    private LevelManager levelManager;

    /// <summary>
    /// These statics are shared by every TileManager, so when there are several instances, the last
    /// one to run Update sets the values.
    /// </summary>
    private static Vector3 _tileOffset;
    private static float _tileRadius;

    public event Action<Tile> TileCreated;
    public event Action<Tile> TileDeleted;

    private void Awake()
    {
        islandManager = Main.GetManager<IslandManager>();
        nodeManager = Main.GetManager<NodeManager>();
        graphManager = Main.GetManager<GraphManager>();
        edgeManager = Main.GetManager<EdgeManager>();
        levelManager = Main.GetManager<LevelManager>();

        nodeManager.showInfo.Bind(showInfo);

        // Every new level starts with a single Sync tile at the world origin through
        // OnLevelCreated.
        levelManager.LevelAdded += OnLevelCreated;
    }

    private void OnLevelPreload()
    {
        ClearAll();
    }

    private void OnLevelCreated(LevelMetaData lvl)
    {
        // AddTile converts Vector3.zero to its cell and throws if that cell is already occupied.
        AddTile(Tile.Types.Sync, Vector3.zero);
    }

    private void Update()
    {
        _tileRadius = tileRadius;
        _tileOffset = tileOffset;
    }


    /// <summary>
    ///     Add a Tile to the scene at cell with given type, note that this overload requires a Cell to be spatially correct
    /// </summary>
    public Tile AddTile(Node node, Vector3 cellPos)
    {
        // The cell is turned into a world floor position and then back into a cell by the other
        // overload, so the tile lands on cellPos only when that round trip returns the same cell.
        var worldPos = CellEntity.TransformCellToWorldFloor(cellPos);

        // GetTileType returns Blank for every node, so this overload always creates Blank tiles.
        var type = GetTileType(node);

        return AddTile(type, worldPos);
    }

    public Tile AddTile(Tile.Types type, Vector3 worldPos)
    {
        var cell = CellEntity.TransformWorldToCell(worldPos);

        // A duplicate cell throws before anything is created, so a failed call leaves no
        // half-registered tile.
        if (spatialLookup.ContainsKey(cell))
        {
            throw new ArgumentException("Tile already exists at cell pos: " + cell);
        }

        if (cell.y < 0)
        {
            throw new ArgumentException("Trying to set illegal tile pos to  " + cell + "from worldpos" + worldPos);
        }

        var tile = new Tile();
        tile.TileType = type;
        tile.Cell.SetCellPosition(cell);

        tile = AddTile(tile);

        // TileCreated fires only for tiles built here and not for tiles loaded through
        // Deserialize, which call AddTile(Tile, true) directly.
        TileCreated.Dispatch(tile);

        return tile;
    }

    public Tile AddTile(Tile tile, bool fromDisk = false)
    {
        var instance = PoolManager.SpawnObject(prefabTile);

        //get the behaviour first as we need this reference for the identity data
        var behaviour = CreateTileBehaviour(tile);
        tile.Behaviour = behaviour;
        // The cast requires every non-null behaviour to implement INodeBehaviour; a null behaviour
        // from the default case in CreateTileBehaviour passes through as null.
        tile.Hub.Behaviour = (INodeBehaviour) behaviour;

        var tileInstance = instance.GetComponent<TileInstance>();
        tileInstance.Init(tile);

        // Both Add calls throw on a duplicate key. On the fromDisk path nothing checks the cell
        // beforehand, so this is where a duplicate UID or cell is caught.
        tileLookup.Add(tile.Identity.UID, tile);

        spatialLookup.Add(tile.Cell.CellPosition, tile);

        // Loaded tiles keep their saved island and track IDs, while new tiles let the island
        // manager assign them.
        if (fromDisk)
        {
            islandManager.RecordActor(tile, tile.IslandID.Value, tile.TrackID.Value);
        }
        else
        {
            islandManager.RecordActor(tile);
        }

        // This subscription is the only route by which a tile leaves the collections, so a tile
        // added without it would never be removed.
        tile.TileDestroyed += OnTileDestroyed;

        tiles.Add(tile);

        if (tile.TileType != Tile.Types.Blank)
        {
            tilesHubOwner.Add((IHubOwner) tile);
        }

        return tile;
    }

    /// <summary>
    /// TileDeleted is dispatched before any removal, so listeners can still find the tile through
    /// the lookups and the island manager.
    /// </summary>
    private void OnTileDestroyed(Tile tile)
    {
        TileDeleted.Dispatch(tile);

        islandManager.DeleteActor(tile);

        tiles.Remove(tile);

        if (tile.TileType != Tile.Types.Blank)
        {
            tilesHubOwner.Remove((IHubOwner) tile);
        }

        tileLookup.Remove(tile.Identity.UID);

        spatialLookup.Remove(tile.Cell.CellPosition);
    }

    private void ClearAll()
    {
        // The loop runs backwards because each Destroy raises TileDestroyed, and OnTileDestroyed
        // removes that tile from tiles during the loop.
        for (var i = tiles.Count - 1; i >= 0; i--)
        {
            tiles[i].Destroy();
        }

        tilesHubOwner.Clear();

        // Any tile still listed here did not pass through OnTileDestroyed when it was destroyed.
        if (tiles.Count > 0)
        {
            Debug.LogError("TileManager.ClearAll: Not all tiles were removed from the list. Count " + tiles.Count);
        }
    }

    /// <summary>
    /// Returns the tile already at cellPos, or creates a Blank tile there through AddTile(Node,
    /// Vector3).
    /// </summary>
    public Tile GetNodeTile(Node node, Vector3 cellPos)
    {
        var tile = FindTileByCellPos(cellPos);

        if (tile != null)
        {
            return tile;
        }

        return AddTile(node, cellPos);
    }

    public TileDefinition GetTileDefinition(Tile.Types tileType)
    {
        return tileDefs.GetDefinition(tileType);
    }

    public Tile FindTileByID(string uid)
    {
        // Looks up through Identity rather than tileLookup.
        return Identity.FindItemByID<Tile>(uid);
    }

    /// <summary>
    /// Returns null for an empty cell.
    /// </summary>
    public Tile FindTileByCellPos(Vector3 cellPos)
    {
        if (spatialLookup.ContainsKey(cellPos))
        {
            return spatialLookup[cellPos];
        }

        return null;
    }

    public IActor FindActorByCellPos(Vector3 cellPos)
    {
        // When the cell is empty, a null tile is passed on to ResolveNodeFromTile.
        return FindUtils.ResolveNodeFromTile(FindTileByCellPos(cellPos));
    }

    /// <summary>
    /// Returns the point on this tile's rim that faces the other end of the edge. The normal points
    /// from this tile's cell toward the other hub's cell. For example, tile at (0,0,0) and other
    /// hub at (2,0,0) give a normal of (1,0,0) and a result of transform.position + _tileOffset +
    /// (_tileRadius,0,0). If both cells coincide, Normalize leaves a zero vector and the result is
    /// position plus offset.
    /// </summary>
    public static Vector3 DefaultEdgeProvider(Transform transform, Edge edge, Tile tile)
    {
        var diff = edge.HubB.Transform.position - edge.HubA.Transform.position;
        var normal = Vector3.zero;

        // Which hub is this tile decides the subtraction order, so the normal always points away
        // from this tile.
        if (edge.HubA.Actor == tile)
        {
            normal = edge.HubB.Actor.Cell.WorldPosition - edge.HubA.Actor.Cell.WorldPosition;
        }
        else
        {
            normal = edge.HubA.Actor.Cell.WorldPosition - edge.HubB.Actor.Cell.WorldPosition;
        }

        normal.Normalize();

        var pos = transform.position + _tileOffset + normal * _tileRadius;

        return pos;
    }

    public bool FindTileNeighbours(Tile tile, ref List<Tile> neighbours)
    {
        // The caller's list is cleared first, so earlier contents never survive; results come in
        // the order west, north, east, south.
        neighbours.Clear();

        var rootCellPos = tile.Cell.CellPosition;

        var tileW = FindTileByCellPos(tile.Cell.West);
        var tileN = FindTileByCellPos(tile.Cell.North);
        var tileE = FindTileByCellPos(tile.Cell.East);
        var tileS = FindTileByCellPos(tile.Cell.South);

        if (tileW != null)
        {
            neighbours.Add(tileW);
        }

        if (tileN != null)
        {
            neighbours.Add(tileN);
        }

        if (tileE != null)
        {
            neighbours.Add(tileE);
        }

        if (tileS != null)
        {
            neighbours.Add(tileS);
        }


        // Returns true when at least one of the four sides holds a tile.
        if (neighbours.Count > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns actors at all four sides, like FindTileNeighbours, in the order north, east, south,
    /// west.
    /// </summary>
    public bool FindActorNeighbours(IActor actor, ref List<IActor> neighbours)
    {
        // The caller's list is cleared first, and empty sides are skipped, so the list holds
        // between zero and four actors.
        neighbours.Clear();

        var rootCellPos = actor.Cell.CellPosition;

        var actorN = FindActorByCellPos(actor.Cell.North);
        var actorE = FindActorByCellPos(actor.Cell.East);
        var actorS = FindActorByCellPos(actor.Cell.South);
        var actorW = FindActorByCellPos(actor.Cell.West);

        if (actorN != null)
        {
            neighbours.Add(actorN);
        }

        if (actorE != null)
        {
            neighbours.Add(actorE);
        }

        if (actorS != null)
        {
            neighbours.Add(actorS);
        }

        if (actorW != null)
        {
            neighbours.Add(actorW);
        }


        // Returns true when at least one side holds an actor.
        if (neighbours.Count > 0)
        {
            return true;
        }

        return false;
    }


    public void UpdateTilePos(Tile tile, Vector3 worldPos)
    {
        var cell = CellEntity.TransformWorldToCell(worldPos);

        // Moving a tile onto its own cell also hits this check, so that call only logs and changes
        // nothing.
        if (spatialLookup.ContainsKey(cell))
        {
            Debug.Log($"Can't move tile {tile.TileType} to {cell} ({worldPos}) as it is already occupied");
            return;
        }

        // The tile leaves the island manager before its cell changes and is recorded again
        // afterwards, so the island manager sees it at the new position.
        islandManager.DeleteActor(tile);

        // The old key must be removed before SetFromWorldPosition, because after that call
        // CellPosition no longer holds it.
        spatialLookup.Remove(tile.Cell.CellPosition);

        tile.Cell.SetFromWorldPosition(worldPos);

        spatialLookup.Add(tile.Cell.CellPosition, tile);

        islandManager.RecordActor(tile);
    }

    public List<Tile> Tiles => tiles;

    public List<IHubOwner> TilesHubOwner => tilesHubOwner;

    #region Save/Load

    /// <summary>
    ///     Serialize the list of tiles into a list of objects suitable for converting to a JSON file
    /// </summary>
    public Object Serialize()
    {
        // Produces one dictionary per tile, in the order of the tiles list.
        var tilelist = new List<object>(tiles.Count);

        for (var i = 0; i < tiles.Count; i++)
        {
            var tile = tiles[i];
            tilelist.Add(SerializeTile(tile));
        }

        return tilelist;
    }


    public object SerializeTile(Tile tile)
    {
        var tileDict = new Dictionary<string, Object>();
        tileDict.Add("tileType", tile.TileType.ToString());
        tileDict.Add("uid", tile.Identity.Serialize());
        tileDict.Add("cellPosition", tile.Cell.Serialize());
        tileDict.Add("islandID", tile.IslandID.Value);
        tileDict.Add("trackID", tile.TrackID.Value);

        // When the behaviour returns null, the behaviourData key is left out, and
        // PostDeserializeTile then skips the behaviour on load.
        var data = tile.Behaviour.Serialize();

        if (data != null)
        {
            tileDict.Add("behaviourData", data);
        }

        return tileDict;
    }

    /// <summary>
    ///     De-serialize a list of tile dictionaries and add them into the scene
    /// </summary>
    /// <param name="data">The tile data to de-serialize</param>
    public void Deserialize(Object data)
    {
        // Expects the shape produced by Serialize: a List<object> of Dictionary<string, object>
        // entries; any other shape fails the casts.
        var tileList = (List<object>) data;

        //since we have references other items (such as edges) we need to add the back separately once tile is created
        for (var i = 0; i < tileList.Count; i++)
        {
            var tileEntry = (Dictionary<string, object>) tileList[i];
            var tile = DeserializeTile(tileEntry);
            // Registration has to come before PostDeserializeTile, because AddTile creates the
            // behaviour that then receives the saved data.
            AddTile(tile, true);
            PostDeserializeTile(tileEntry, ref tile);
        }
    }

    private Tile DeserializeTile(Dictionary<string, object> dict)
    {
        var tile = new Tile();

        // Enum.Parse throws when the saved name is not a Tile.Types member.
        tile.TileType = (Tile.Types) Enum.Parse(typeof(Tile.Types), (string) dict["tileType"]);

        if (dict.ContainsKey("islandID"))
        {
            // Unboxing to int throws unless the stored value is a boxed int; a missing key leaves
            // the tile's default value.
            tile.IslandID.Value = (int) dict["islandID"];
        }

        if (dict.ContainsKey("trackID"))
        {
            tile.TrackID.Value = (int) dict["trackID"];
        }

        // uid and cellPosition are required, and the indexer throws KeyNotFoundException if either
        // is missing.
        tile.Identity.Deserialize(dict["uid"]);
        tile.Cell.Deserialize(dict["cellPosition"]);

        return tile;
    }

    private void PostDeserializeTile(Dictionary<string, object> dict, ref Tile tile)
    {
        if (dict.ContainsKey("behaviourData"))
        {
            var data = dict["behaviourData"];
            tile.Behaviour.Deserialize(data);
        }
    }

    #endregion

    /// <summary>
    /// Every node type maps to a Blank tile (the listed legacy types are gone from Node.Types).
    /// </summary>
    private Tile.Types GetTileType(Node node)
    {
        switch (node.NodeType)
        {
            default:
                return Tile.Types.Blank;
        }

        throw new ArgumentOutOfRangeException();
    }

    private ITileBehaviour CreateTileBehaviour(Tile tile)
    {
        switch (tile.TileType)
        {
            case Tile.Types.Blank:
                return new TileBlankBehaviour(tile);

            case Tile.Types.Sync:
                // The 'as' cast yields null when BusSync is not a MessageBusSync, and that null is
                // handed to the behaviour.
                var busSync = graphManager.BusSync as MessageBusSync;
                // Sync, Kill and KillSequence tiles receive the edge manager's add and delete
                // methods as callbacks.
                return new TileSyncBehaviour(tile, busSync, edgeManager.AddEdge, edgeManager.DeleteEdge);

            case Tile.Types.Send:
                return new TileSendBehaviour(tile, graphManager.BusSync);

            case Tile.Types.Trigger:
                return new TileTriggerBehaviour(tile, graphManager.BusSync);

            case Tile.Types.Count:
                return new TileCountBehaviour(tile);

            case Tile.Types.Cooldown:
                return new TileCooldownBehaviour(tile);

            case Tile.Types.Timer:
                return new TileTimerBehaviour(tile);

            case Tile.Types.Out:
                return new TileOutBehaviour(tile);

            case Tile.Types.Kill:
                var busKill = graphManager.BusKill;
                return new TileKillBehaviour(tile, busKill, edgeManager.AddEdge, edgeManager.DeleteEdge);

            case Tile.Types.KillSequence:
                var busKillSQ = graphManager.BusKill;
                var busSyncSQ = graphManager.BusSync as MessageBusSync;
                return new TileKillSequenceBehaviour(tile, busKillSQ, busSyncSQ, edgeManager.AddEdge, edgeManager.DeleteEdge);

            case Tile.Types.Menu:
                // The menu behaviour is the only one built without the tile.
                return new TileMenuBehaviour();
            case Tile.Types.Map:
                return new TileMapBehaviour(tile);

            case Tile.Types.Generator:
                return new TileGeneratorBehaviour(tile);
            case Tile.Types.NodeAnd:
                return new TileAndBehaviour(tile);
            case Tile.Types.Relay:
                return new TileRelayBehaviour(tile);
            default:
                // Unmapped types get a null behaviour, and SerializeTile later calls Serialize on
                // that behaviour.
                Debug.LogErrorFormat("No Tile Behaviour mapped for {0}", tile.TileType);
                Debug.LogError("Creating a null behaviour for tile type " + tile.TileType);
                return null;
        }
    }
}
