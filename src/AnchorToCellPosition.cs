/*
 * Each frame, moves this object to the world position of the cell in CellPosition, with height set
 * to zero, plus the offset.
 */
using UnityEngine;

public class AnchorToCellPosition : MonoBehaviour
{
    public Vector3 offset;

    private Vector3 cellPosition;
    public Vector3 CellPosition { get => cellPosition; set => cellPosition = value; }

    void Update()
    {
        var pos = CellEntity.TransformCellToWorldTile(cellPosition);
        pos.y = 0;
        transform.position = pos + offset;
    }
}
