/*
 * Each frame, points this cone at the end hub of the assigned edge and pushes it forward along
 * that direction by coneOffset, scaled by the last AnimateOffset value. With no edge, it stays
 * put.
 */
using UnityEngine;

public class NodeSwitchCone : MonoBehaviour {
    public float coneOffset = 0.15f;
    public Transform edgeAnchor;

    private float appliedOffset;
    private Edge edge;
    public Edge Edge {
        get => edge;
        set {
            edge = value;
            Redraw();
        }
    }

    public bool Marked { get; set; }

    void Awake() { }

    void OnDisable() {
        // Clearing the edge on disable stops redraws until a new edge is set.
        Edge = null;
    }

    void Update() {
        Redraw();
    }

    void Redraw() {
        if(edge == null) {
            return;
        }

        transform.LookAt(edge.HubB.Transform);
        transform.localPosition = transform.forward * appliedOffset;
    }

    public void AnimateOffset(float t) {
        appliedOffset = coneOffset * t;
    }
}
