using System;
using UnityEngine;

/// <summary>
/// The fixed rest point of a node in the rope simulation: a fixed VerletPoint where the node belongs,
/// tied to the node's own point by a VerletEdge, so the node wobbles and settles back. It follows the
/// node when the node moves and deactivates itself when the node is destroyed.
/// </summary>
[RequireComponent(typeof(VerletPoint))]
[RequireComponent(typeof(VerletEdge))]
public class VerletNodeAnchor : MonoBehaviour
{
    public event Action<VerletNodeAnchor> Deactivated;

    VerletPoint point;
    VerletEdge edge;
    Node node;

    public VerletPoint Point
    {
        get
        {
            if (point == null) point = GetComponent<VerletPoint>();
            return point;
        }
    }

    public VerletEdge Edge
    {
        get
        {
            if (edge == null) edge = GetComponent<VerletEdge>();
            return edge;
        }
    }

    public Node Node => node;

    public void AssignNode(Node node)
    {
        if (this.node != null)
        {
            this.node.NodeDestroyed -= HandleNodeDestroyed;
        }

        this.node = node;
        node.NodeDestroyed += HandleNodeDestroyed;

        Point.isFixed = true;
        MoveToRest();
        // The node's point starts where its anchor is (it woke before the node placed its instance),
        // so the rope is slack until the node is pushed.
        node.instance.VerletPoint.Init();
        node.instance.VerletPoint.Position = Point.Position;
        Edge.Init(Point, node.instance.VerletPoint);
    }

    public void Deactivate()
    {
        if (node != null)
        {
            node.NodeDestroyed -= HandleNodeDestroyed;
            node = null;
        }

        Edge.Deactivate();
        Deactivated.Dispatch(this);
    }

    void LateUpdate()
    {
        if (node == null || node.instance == null)
        {
            return;
        }

        // The rest point moves with the node (a moved tile or node), so the rope stays relaxed there.
        Vector3 rest = RestPosition();
        if (rest != transform.position)
        {
            MoveToRest();
        }
    }

    void MoveToRest()
    {
        transform.position = RestPosition();
        Point.Init();
    }

    /// <summary>
    /// Where the node's own point sits when still: its instance plus the offset VerletPoint.Iterate adds.
    /// </summary>
    Vector3 RestPosition()
    {
        return node.instance.transform.position + Vector3.up * Main.instance.verletOffset;
    }

    void HandleNodeDestroyed(Node node)
    {
        Deactivate();
    }
}
