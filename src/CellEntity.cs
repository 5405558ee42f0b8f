/*
 * Stores an entity's grid cell in a PropertyStore and converts between cell and world coordinates
 * using Main.instance's cell size and cell offset. Cell x and z are scaled by the cell size. World
 * y becomes the offset for tile positions or 0 for floor positions, and converting from world
 * always sets the cell y to 0. Serialize and Deserialize round-trip the cell as a dictionary of
 * three float entries.
 */
using MonsterLove.Data;
using System.Collections.Generic;
using UnityEngine;


public class CellEntity : ISerializable
{
    public PropertyStore<Vector3> position = new PropertyStore<Vector3>(Vector3.zero);

    public Vector3 CellPosition
    {
        get { return position.Value; }
    }

    // The world position (with y = cell offset)
    public Vector3 WorldPosition
    {
        get
        {
            return TransformCellToWorldTile(CellPosition);
        }
    }
    // The world location on the floor (with y = 0)
    public Vector3 WorldPositionFloor
    {
        get
        {
            var pos = TransformCellToWorldTile(CellPosition);
            pos.y = 0;
            return pos;
        }
    }

    /// <summary>
    /// The neighbour properties are one cell away in cell units: north is +z, east +x, south -z and
    /// west -x.
    /// </summary>
    public Vector3 North
    {
        get { return position.Value + new Vector3(0, 0, 1); }
    }

    public Vector3 East
    {
        get { return position.Value + new Vector3(1, 0, 0); }
    }

    public Vector3 South
    {
        get { return position.Value + new Vector3(0, 0, -1); }
    }

    public Vector3 West
    {
        get { return position.Value + new Vector3(-1, 0, 0); }
    }

    public void SetCellPosition(Vector3 cellPosition)
    {
        position.Value = cellPosition;
    }

    public void SetFromWorldPosition(Vector3 worldPos)
    {
        SetCellPosition(TransformWorldToCell(worldPos));
    }

    public static Vector3 TransformWorldToCell(Vector3 worldPos)
    {
        float cellSize = Main.instance.cellSize;
        float cellOffset = GetCellOffset();

        Vector3 result = new Vector3();
        // Rounding snaps to the nearest cell: with cellSize 2, world x 3.2 gives 1.6, which rounds
        // to 2. Mathf.Round sends an exact half such as 2.5 to the even neighbour.
        result.x = Mathf.Round(worldPos.x/cellSize);
        result.y = 0;
        result.z = Mathf.Round(worldPos.z/cellSize);

        return result;
    }

    public static Vector3 TransformCellToWorldTile(Vector3 cellPos)
    {
        float cellSize = Main.instance.cellSize;
        float cellOffset = GetCellOffset();

        // offset affects only the Y coordinate
        Vector3 result = new Vector3();
        result.x = cellPos.x * cellSize;
        result.y = cellOffset;
        result.z = cellPos.z * cellSize;

        return result;
    }

    public static Vector3 TransformCellToWorldFloor(Vector3 cellPos)
    {
        float cellSize = Main.instance.cellSize;

        Vector3 result = new Vector3();
        result.x = cellPos.x * cellSize;
        result.y = 0;
        result.z = cellPos.z * cellSize;

        return result;
    }

    /// <summary>
    /// Snaps a world point to its cell at tile height: with cellSize 2 and offset 0.5, (3.2, 7,
    /// -0.9) becomes cell (2, 0, 0) and then world (4, 0.5, 0).
    /// </summary>
    public static Vector3 QuantizeWorldPos(Vector3 worldPos)
    {
        return TransformCellToWorldTile(TransformWorldToCell(worldPos));
    }

    static float GetCellOffset()
    {
        return Main.instance.cellOffset;
    }

    public object Serialize()
    {
        Vector3 pos = CellPosition;
        Dictionary<string, object> result = new Dictionary<string, object>();
        result.Add("x", pos.x);
        result.Add("y", pos.y);
        result.Add("z", pos.z);
        return result;
    }

    public void Deserialize(object data)
    {
        // The data must be a Dictionary<string, object> holding boxed floats under "x", "y" and
        // "z", as Serialize produces. A missing key or another boxed numeric type such as double
        // throws.
        var dic = (Dictionary<string, object>)data;
        var pos = Vector3.zero;

        pos.x = (float)dic["x"];
        pos.y = (float)dic["y"];
        pos.z = (float)dic["z"];

        SetCellPosition(pos);
    }
}
