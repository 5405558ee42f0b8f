/*
 * Holds the latest Y drag delta and a running sum of absolute deltas until StopDrag clears both.
 */
using UnityEngine;

public class OrbitArgs
{
    public float deltaY;
    public float cumilativeY;

    public void Increment(float deltaY)
    {
        this.deltaY = deltaY;
        // Deltas of +3 then -2 give cumilativeY 5, not 1.
        cumilativeY += Mathf.Abs(deltaY);
    }

    public void StopDrag()
    {
        cumilativeY = 0f;
        deltaY = 0f;
    }
}
