/*
 * Pins this object to a Node's world position plus an offset, refreshing both on the node's
 * Updated event and every frame. The Node setter swaps subscriptions, and NodeUpdated reports
 * whether a node is attached. The object hides while the node feigns death and detaches when the
 * node is destroyed.
 */
using System;
using UnityEngine;

public class AnchorToNode : MonoBehaviour
{
    public Vector3 offset;

    public event Action<bool> NodeUpdated = delegate {};

    private Node node;
    public Node Node {
        get => node;
        set {
            if (node != null) {
                node.Updated -= NodeOnUpdated;
                node.NodeDestroyed -= NodeOnDestroyed;
                node.FeignDeath -= NodeOnFeignDeath;
                node = null;
            }

            if(value != null) {
                node = value;
                node.Updated += NodeOnUpdated;
                node.NodeDestroyed += NodeOnDestroyed;
                node.FeignDeath += NodeOnFeignDeath;
                NodeOnUpdated();
            }

            // Raised with false when the value is null, so listeners also learn when the anchor
            // detaches.
            NodeUpdated?.Invoke(node != null);
        }
    }

    public void Update() {
        if (node != null) {
            NodeOnUpdated();
        }
    }

    private void NodeOnFeignDeath(bool dead) {
        gameObject.SetActive(!dead);
    }

    private void NodeOnUpdated() {
        transform.position = node.WorldPosition + offset;
    }

    private void NodeOnDestroyed(Node node) {
        Node = null;
    }
}
