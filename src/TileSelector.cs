using UnityEngine;

/// <summary>
/// The selection graphic of a tile, a child of DrawManager: it sits on the selected tile and follows it
/// when the tile moves. SetTile(null) lets go of the tile.
/// </summary>
public class TileSelector : MonoBehaviour
{
    Tile tile;

    public Tile Tile => tile;

    public void SetTile(Tile tile)
    {
        this.tile = tile;
        Follow();
    }

    void LateUpdate()
    {
        Follow();
    }

    void Follow()
    {
        if (tile == null)
        {
            return;
        }

        // The tile's instance is where the tile is drawn; a tile without one is placed by its cell.
        if (tile.Instance != null)
        {
            transform.position = tile.Instance.Transform.position;
        }
        else
        {
            transform.position = tile.Cell.WorldPosition;
        }
    }
}
