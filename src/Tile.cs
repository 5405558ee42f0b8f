using UnityEngine;
using System;
using System.Collections.Generic;
using MonsterLove.Data;

/// <summary>
/// A grid tile that acts as an actor. It owns a Hub for its edges, a behaviour, an optional Node
/// occupant and an optional Island. The constructor gives each tile a sequential identity and its
/// own Hub. The Occupant setter moves the node-destroyed subscription to the new node, so a
/// destroyed occupant clears itself. The Island setter binds the island's id properties to this
/// tile's stores. Destroy raises its four destroyed events, then clears the hub and the island. The
/// type is stored as a Kind and is read back through its species.
/// </summary>
public class Tile : IActor, IFindable, IHubOwner
{
    /// <summary>
    /// These values are cast to and from Kind in SetType and TileType, so their order sets the
    /// numbers those casts use.
    /// </summary>
    public enum Types
    {
        Blank,
        Sync,
        Send,
        Recieve,
        Count,
        Kill,
        Loop,
        Out,
        Cooldown,
        Timer,
        Teleport,
        Scaffold,
        Switch,
        Transistor,
        Programmer,
        Trigger,
        State,
        Random,
        Menu,
        Generator,
        NodeAnd,
        Map,
        Relay,
        KillSequence
    }

    public Kind kind;
    
    public event Action<Tile.Types> TypeUpdated;

    /// <summary>
    /// Store behind Occupant. Its Value is the current node, or null.
    /// </summary>
    public PropertyStore<Node> contents = new PropertyStore<Node>(null);

    CellEntity cell = new CellEntity();

    List<Tile> neighbours = new List<Tile>(4);

    public event Action<Tile> TileDestroyed;
    public event Action<IActor> ActorDestroyed;
    public event Action<IHubOwner> HubOwnerDestroyed;
    public event Action<IFindable> FindableDestroyed;

    Tile.Types tileType;
    public TileInstance instance;

    ITileBehaviour behaviour;
    
    PropertyStore<int> trackID = new PropertyStore<int>(0);
    PropertyStore<int> islandID = new PropertyStore<int>(-1);
    
    Identity identity;
    Island island;

    Hub hub;
    /// <summary>
    /// Shared by all tiles and incremented on each construction, so identities run Tile0, Tile1,
    /// and so on.
    /// </summary>
    static int count = 0;

    public Tile()
    {
        identity = new Identity(this, "Tile" + count++);
        hub = new Hub(this);
    }

    public void Destroy()
    {
        TileDestroyed.Dispatch(this);
        ActorDestroyed.Dispatch(this);
        HubOwnerDestroyed.Dispatch(this);
        FindableDestroyed.Dispatch(this);
        // Assigning through the Island property, rather than the field, unbinds the island's ids
        // from this tile.
        hub.Clear();
        Island = null;
    }

    public void SetCellPosition(Vector3 unitPosition)
    {
        this.Cell.SetCellPosition(unitPosition);
    }

    public Node Occupant 
    { 
        get
        { 
            return contents.Value; 
        }
        set
        {
            // Unsubscribes from the old node before replacing it, so a later destruction of that
            // node can no longer reach this tile.
            if (contents.Value != null)
            {
                contents.Value.NodeDestroyed -= OnOccupantDestroyed;
            }
            contents.Value = value;

            if (contents.Value != null)
            {
                contents.Value.NodeDestroyed += OnOccupantDestroyed;
            }
        }
    }

    void OnOccupantDestroyed(Node node)
    {
        // Ignores the event if the occupant has already been replaced by another node.
        if (contents.Value == node)
        {
            Occupant = null;
        }
    }


    public ITileBehaviour Behaviour { get => behaviour; set => behaviour = value; }
    public CellEntity Cell { get => cell; set => cell = value; }
    public ActorTypes ActorType => ActorTypes.Tile;
    public IActorInstance Instance => instance;
    public Hub Hub => hub;
    public Identity Identity { get => identity; set => identity = value; }
    public PropertyStore<int> TrackID => trackID;
    public PropertyStore<int> IslandID => islandID;
    

    public Island Island { get => island; set
        {
            // Unbinds from the previous island first, so a tile is bound to at most one island's
            // ids at a time.
            if(island != null)
            {
                island.islandID.Unbind(IslandID);
                island.trackID.Unbind(TrackID);
            }

            island = value;

            if(island != null)
            {
                island.islandID.Bind(IslandID);
                island.trackID.Bind(TrackID);
            }
        }
    }
    public List<Tile> Neighbours => neighbours;

    /// <summary>
    /// Unlike the TileType setter, this also raises TypeUpdated.
    /// </summary>
    public void SetType(Tile.Types tileType){
        kind = (Kind)tileType;
        TypeUpdated.Dispatch(tileType); 
    }

    public Tile.Types TileType { 
        get {
            // Reads the type back from the Kind's species, not from the tileType field.
            return (Types) kind.species;
        } 
        set {
            kind = (Kind) value;
        }
    }

    public Kind Kind => kind;

    public bool Locked { get; set; }
}

/// <summary>
/// Understands rules about a type of Tile and what it looks like
/// </summary>
public class TileDefinition : ScriptableObject
{
    public Tile.Types type;
    public GameObject prefab;

    [Localized]
    public string tooltipHint;
}
