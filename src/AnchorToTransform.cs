/*
 * In LateUpdate, copies the target's position plus the offset; does nothing without a target.
 */
using UnityEngine;

public class AnchorToTransform : MonoBehaviour {
    public Transform target;
    public Vector3 offset;

    void LateUpdate() {
        FollowAnchor();
    }

    void FollowAnchor() {
        if (target == null) { return; }
        transform.position = target.position + offset;
    }
}
