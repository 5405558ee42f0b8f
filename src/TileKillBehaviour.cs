/*
 * Kill-tile logic for the graph walk. On construction it links the tile's hub to the kill message
 * bus with a Kill edge, and it removes that edge when the tile is destroyed. During a walk, Mark
 * checks the incoming edges for a pulse. Once one pulses, every KillOut edge is marked and the
 * activated property turns true for the current tick. Reset and StopWalk clear activated, and
 * graphics bind to it to play effects.
 */
using MonsterLove.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TileKillBehaviour : ITileBehaviour 
{
	#region ITileBehaviour impl

	public Tile Tile { get; set; }
	public bool Marked { get; set; }

    Func<Hub, Hub, Edge.Types, Edge> addEdgeFunc;
    System.Action<Hub, Hub> deleteEdgeFunc;
    LevelManager levelManager;
    MessageBus<int> busKill;

    /// <summary>
    /// Public so graphics can bind to its changes. SetValue is skipped while it is already true, so
    /// a marked walk raises it only once.
    /// </summary>
    public TickedProperty<bool> activated = new TickedProperty<bool>( false );


    public TileKillBehaviour( Tile tile, MessageBus<int> busKill, 
        Func<Hub, Hub, Edge.Types, Edge> addEdgeFunc, System.Action<Hub, Hub> deleteEdgeFunc ) 
    {
        Tile = tile;
        this.addEdgeFunc = addEdgeFunc;
        this.deleteEdgeFunc = deleteEdgeFunc;
        this.busKill = busKill;

        if( addEdgeFunc != null ) {
            addEdgeFunc( tile.Hub, busKill.Hub, Edge.Types.Kill );
        }
        
        // Kept so the Kill edge added above is deleted when the tile goes away.
        tile.TileDestroyed += OnTileDestoryed;        

        levelManager = Main.GetManager<LevelManager>();
    }

    void OnTileDestoryed( Tile tile ) {
        if( deleteEdgeFunc != null ) {
            deleteEdgeFunc( tile.Hub, busKill.Hub );
        }
    }

    public void Reset( GraphData data ) {
        activated.Reset( false );
    }

	public bool StartWalk( GraphData data )
    {

        // Always false, so this tile never starts a walk by itself.
        return false;
    }

    public bool Mark( GraphData data )
	{
        Hub hub = Tile.Hub;
        List<Edge> edges = hub.EdgesInput;
        for( int i = 0; i < edges.Count; i++ ) {
            // The loop stops at the first pulsing edge, because one is enough to mark the tile.
            if( edges[i].CheckPulse( hub ) ) {
                Marked = true;
                break;
            }
        }
        edges = hub.KillOut;
        if( Marked ) {
            for( int i = 0; i < edges.Count; i++ ) {
                edges[i].Marked = true;
            }
            if( !activated.Value ) {
                activated.SetValue( true, data.tick );
            }
        }

        // Update runs on every Mark call, whether or not the tile was marked this time.
        activated.Update( data.tick );

        
        return Marked;
	}

	public void StopWalk( GraphData data )
	{
        activated.Reset(false);
	}

	public void UpdateTick( Tick tick ) { }


    public Node Node {
        get { return null; }
        set { }
    }
    #endregion

    #region ISerializable impl

    public object Serialize() {
        return null;
    }

    public void Deserialize( object data ) {

    }

	#endregion
}
