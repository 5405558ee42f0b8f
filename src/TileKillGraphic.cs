/*
 * Scene view of a kill tile. On attach it binds to the TileKillBehaviour's activated property.
 * Each time that property turns true, it plays the error sound and spawns the explosion prefab
 * slightly above the tile. OnRemove unbinds and drops its references so the view can be attached
 * again.
 */
using System;
using UnityEngine;
using MonsterLove.Data;

public class TileKillGraphic : MonoBehaviour, ITileGraphic, IEdgeAnchorProvider 
{
    #region ITileGraphic impl

    public GameObject explosionPrefab;

    Tile tile;
    TileKillBehaviour behaviour;

    public void OnAttach( Tile tile )
    {
        this.tile = tile;

        if( behaviour == null ) {
            // Binding only while behaviour is null keeps a repeated OnAttach from registering the
            // callback twice.
            behaviour = tile.Behaviour as TileKillBehaviour;
            behaviour.activated.Bind( OnActivatedChanged );
        }
    }

    public ITileBehaviour TileBehaviour { get { return behaviour; } }

    public void OnRemove( Tile tile ) {
        if( behaviour != null ) {
            behaviour.activated.Unbind( OnActivatedChanged );
        }
        behaviour = null;
        tile      = null;
    }


    public void OnClicked() {
        throw new NotImplementedException();
    }

    public void OnRub() {
        throw new NotImplementedException();
    }

    #endregion

    #region IEdgeAnchorProvider impl

    public Vector3 GetEdgeAnchor( Edge edge ) {        
        // Edge endpoints use the shared default anchor, computed from this transform and the tile.
        return TileManager.DefaultEdgeProvider( transform, edge, tile );
    }

    #endregion


    #region Private methods

    void OnActivatedChanged( bool isAcivated ) {
        if( isAcivated ) {
            Main.GetManager<AudioManager>().PlayError();
            // The explosion comes from the pool, a quarter unit above the tile's pivot.
            PoolManager.SpawnObject( explosionPrefab, transform.position + Vector3.up * 0.25f, Quaternion.identity );
        }
    }

    #endregion
}
