using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Index helpers for sliders over lists of values (the note range handles of the grid).
/// </summary>
public static class ListUtils
{
    /// <summary>
    /// The index for slider position t (0..1) over the list, the inverse of (index + 1) / Count:
    /// with 12 items, t = 1/12 gives 0 and t = 1 gives 11. Clamped to the list; 0 for an empty list.
    /// </summary>
    public static int LerpIndex(float t, List<int> list)
    {
        if (list == null || list.Count == 0)
        {
            return 0;
        }

        int index = Mathf.RoundToInt(t * list.Count) - 1;
        return Mathf.Clamp(index, 0, list.Count - 1);
    }

    /// <summary>
    /// The index of the item closest to value (the first one on a tie); -1 for an empty list.
    /// </summary>
    public static int FindNearestIndex(int value, List<int> list)
    {
        int nearest = -1;
        int nearestDistance = int.MaxValue;

        if (list == null)
        {
            return nearest;
        }

        for (int i = 0; i < list.Count; i++)
        {
            int distance = Mathf.Abs(list[i] - value);
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = i;
            }
        }

        return nearest;
    }
}
