/*
 * Places this object at the floor position of the assigned tile's cell once, when the tile is set.
 * It forgets the tile when the tile is destroyed, and it does not follow later movement.
 */
using UnityEngine;

public class AnchorToTile : MonoBehaviour
{
    private Tile tile;
    public Tile Tile {
        get => tile;
        set {
            if(tile != null) {
                tile.TileDestroyed -= OnTileDestroyed;
            }

            tile = value;
            if(tile != null) {
                tile.TileDestroyed += OnTileDestroyed;
                transform.position = tile.Cell.WorldPositionFloor;
            }
        }
    }

    void OnTileDestroyed(Tile tile) {
        Tile = null;
    }
}
