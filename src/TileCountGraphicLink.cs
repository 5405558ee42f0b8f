/*
 * Exposes a latch transform and a plate transform as serialized fields.
 */
using UnityEngine;

public class TileCountGraphicLink : MonoBehaviour
{
    public Transform latch;
    public Transform plate;
}
