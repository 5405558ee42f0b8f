/*
 * Initializes the highlight on Awake and exposes the core transform, or this object's own
 * transform when no core is set.
 */
using UnityEngine;

public class NodeGraphic : MonoBehaviour {
    public Highlight highlight;
    public Transform core;

    public Transform Core => core != null ? core : transform;

    void Awake() {
        highlight.Init();
    }
}
