/*
 * Tests of how an Edge is built between two hubs. Each edge has a Reverse whose ends are swapped,
 * and both hubs list their own side in EdgesAll. Edge(reverse) rebuilds the forward edge, and
 * EdgeType maps across to the reverse. Destroy removes the edge from both hubs.
 */
using UnityEngine;
using SharpUnit;

public class TestEdgeCreation : TestCase
{
    Hub hubA;
    Hub hubB;

    Node nodeA;
    Node nodeB;

    Edge edge;

    public override void SetUp()
    {
        nodeA = new Node();
        nodeB = new Node();
        hubA = new Hub(nodeA);
        hubB = new Hub(nodeB);
    }

    [UnitTest]
    public void TestEdgeByNodesReverseEquivalent()
    {
        edge = new Edge(hubA, hubB, Edge.Types.Default);
        Assert.Equal(hubB, edge.Reverse.HubA);
        Assert.Equal(hubA, edge.Reverse.HubB);
        // The forward edge is registered on hubA and its Reverse on hubB, each at index 0 because
        // SetUp makes new hubs.
        Assert.Equal(edge, hubA.EdgesAll[0]);
        Assert.Equal(edge.Reverse, hubB.EdgesAll[0]);
    }

    [UnitTest]
    public void TestEdgeByReverseNodesEquivalent()
    {
        var reverse = new Edge(hubB, hubA, Edge.Types.Default);
        // Building from a reverse edge swaps its ends back, so hubA becomes HubA again.
        edge = new Edge(reverse);
        Assert.Equal(hubA, edge.HubA);
        Assert.Equal(hubB, edge.HubB);
    }
    
    [UnitTest]
    public void TestKindMapping()
    {
        var e = new Edge(hubA, hubB, Edge.Types.Default);
        Assert.Equal(e.Reverse.EdgeType.ToString(), Edge.Types.Default.ToString());
        e.EdgeType = Edge.Types.Forward;
        // Changing the forward type updates the reverse too; Forward on one side reads as
        // AntiForward on the other.
        Assert.Equal(e.Reverse.EdgeType.ToString(), Edge.Types.AntiForward.ToString());
    }

    [UnitTest]
    public void TestEdgesDestructionCleansReferences()
    {
        var edgeList = new System.Collections.Generic.List<Edge>();

        int edgeCount = 5;

        for (int i = 0; i < edgeCount; i++)
        {
            Edge a = new Edge(hubA, hubB, Edge.Types.Default);
            edgeList.Add(a);
        }
        // Parallel edges between the same hubs are all kept, so five edges give a count of five on
        // each hub.
        Assert.Equal(edgeCount, hubA.EdgesAll.Count);
        Assert.Equal(edgeCount, hubB.EdgesAll.Count);

        foreach (Edge e in edgeList)
        {
            e.Destroy();
        }

        Assert.Equal(0, hubA.EdgesAll.Count);
        Assert.Equal(0, hubB.EdgesAll.Count);
    }
}
