/*
 * Runs a Verlet simulation over points and edges collected from nodes and edges as they are
 * created. Each new node gets a pooled anchor, whose point and edge join the lists along with the
 * node's own point. Deactivated anchors and edges are taken out again. FixedUpdate moves every
 * point once, then updates every edge interations times.
 */
using UnityEngine;
using System.Collections.Generic;

public class VerletManager : MonoBehaviour {
    public int interations = 1;
    public GameObject verletAnchorPrefab;
    private List<VerletPoint> points;
    private List<VerletEdge> edges;
    private List<VerletNodeAnchor> anchors;
    NodeManager nodeManager;
    private GraphManager graphManager;
    private EdgeManager edgeManager;

    void Start() {
        nodeManager = Main.GetManager<NodeManager>();

        //create lists
        points = new List<VerletPoint>();
        edges = new List<VerletEdge>();
        anchors = new List<VerletNodeAnchor>();

        graphManager = Main.GetManager<GraphManager>();
        nodeManager = Main.GetManager<NodeManager>();
        edgeManager = Main.GetManager<EdgeManager>();

        nodeManager.NodeCreated += HandleNodeCreated;
        edgeManager.EdgeCreated += HandleEdgeCreated;
    }

    void OnLevelLoad() {
        // Deactivates the existing anchors and empties the lists, then handles each current node
        // as if it had just been created.
        ClearAll();

        //import existing nodes
        for(var i = 0; i < nodeManager.Nodes.Count;i++) {
            HandleNodeCreated(nodeManager.Nodes[i]);
        }
    }

    void ClearAll() {
        // Walked backwards, so if deactivation removes an anchor from this list the loop still
        // reaches every earlier entry.
        for (var i = anchors.Count - 1; i >= 0; i--) {
            anchors[i].Deactivate();
        }

        points.Clear();
        edges.Clear();
    }

    void HandleNodeCreated(Node node) {
        var anchor = PoolManager.SpawnObject(verletAnchorPrefab).GetComponent<VerletNodeAnchor>();
        anchor.transform.parent = Main.SafeFind("Dynamic").transform;

        anchor.AssignNode(node);
        anchor.Deactivated += HandleAnchorDeactivated;

        anchors.Add(anchor);
        points.Add(anchor.Point);
        edges.Add(anchor.Edge);

        // The node's point gets no removal handler here; FixedUpdate drops entries that are null.
        points.Add(node.instance.VerletPoint);
    }

    void HandleEdgeCreated(Edge edge) {
        edges.Add(edge.Instance.VerletEdge);
        edge.Instance.VerletEdge.Deactivated += HandleEdgeDeactivated; ;
    }

    void HandleEdgeDeactivated(VerletEdge verletEdge) {
        verletEdge.Deactivated -= HandleEdgeDeactivated;
        edges.Remove(verletEdge);
    }

    void HandleAnchorDeactivated(VerletNodeAnchor anchor) {
        points.Remove(anchor.Point);
        edges.Remove(anchor.Edge);
        anchors.Remove(anchor);

        anchor.Deactivated -= HandleAnchorDeactivated;
        // Returned to the pool only after unsubscribing, so a reused anchor does not carry this
        // handler twice.
        PoolManager.ReleaseObject(anchor.gameObject);
    }

    void FixedUpdate() {
        // With no points, nothing runs, not even the edge updates.
        if (points.Count < 1) {
            return;
        }

        // Walked backwards so that RemoveAt doesn't skip the next point.
        for (var i = points.Count - 1 ; i >= 0; i--) {
            if(points[i] == null) {
                points.RemoveAt(i);
            }
            else {
                points[i].Iterate();
            }
        }

        // Runs after all points have moved; each pass updates every edge once, so 3 gives three
        // edge updates per physics step.
        for (int i = 0; i < interations; i++) {
            for (int j = 0; j < edges.Count; j++) {
                edges[j].Iterate();
            }
        }
    }
}
