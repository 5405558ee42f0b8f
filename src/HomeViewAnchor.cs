/*
 * Follows target's position every frame, while keeping the z depth this object had at Awake.
 */
using UnityEngine;

public class HomeViewAnchor : MonoBehaviour {
    public Transform target;

    private Vector3 startPos;

    void Awake() {
        startPos = transform.position;
    }

    void Update() {
        var pos = target.position;
        pos.z = startPos.z;

        transform.position = pos;
    }
}
