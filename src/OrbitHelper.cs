/*
 * Sets the sibling Orbit component's DoOrbit only while the left mouse button is held, after
 * handing it target once in Awake.
 */
using UnityEngine;

public class OrbitHelper : MonoBehaviour
{
    public Transform target;
    private Orbit orbit;

    private void Awake()
    {
        orbit = GetComponent<Orbit>();
        orbit.SetTargetPos(target);
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            orbit.DoOrbit = true;
        }
        // This is a separate check, not an else: a press and a release in the same frame end with
        // DoOrbit false.
        if (Input.GetMouseButtonUp(0))
        {
            orbit.DoOrbit = false;
        }
    }
}
