/*
 * Compares Vector3 values as grid cells: two vectors are equal when each component rounds to the
 * same integer, so (1.2, 0, 3.4) matches (0.9, 0, 2.6). The hash uses the same rounded values, so
 * equal cells hash alike.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CellEqualityComparer : IEqualityComparer<Vector3>
{
    public bool Equals(Vector3 a, Vector3 b)
    {
        return
              Mathf.RoundToInt(a.x) == Mathf.RoundToInt(b.x)
           && Mathf.RoundToInt(a.y) == Mathf.RoundToInt(b.y)
           && Mathf.RoundToInt(a.z) == Mathf.RoundToInt(b.z);
    }

    public int GetHashCode(Vector3 a)
    {
        int x = Mathf.RoundToInt(a.x);
        int y = Mathf.RoundToInt(a.y);
        int z = Mathf.RoundToInt(a.z);

        return x ^ (y << 2) ^ (z >> 2);
    }
}
