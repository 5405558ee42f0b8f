/*
 * Selectable background button whose data is a tile type.
 */
using UnityEngine;

public class TileTypeButton : SelectableBgButton<Tile.Types>
{
}
