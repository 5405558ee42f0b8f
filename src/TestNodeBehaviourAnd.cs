using SharpUnit;

/// <summary>
/// And nodes forward a pulse only when all their inputs but one have arrived, and then only on the
/// single edge left over.
/// </summary>
public class TestNodeBehaviourAnd : TestCase {
    
    /// <summary>
    /// nodePrime is the node under test; node1 to node3 only serve as far ends of its edges.
    /// </summary>
    Node nodePrime;
    Node node1;
    Node node2;
    Node node3;
    GraphData data;

    public override void SetUp () {
        nodePrime = new Node();
        node1 = new Node();
        node2 = new Node();
        node3 = new Node();
        nodePrime.Behaviour = new NodeAndBehaviour(nodePrime);
        data = new GraphData();
    }

    public override void TearDown () {
        base.TearDown();
    }

    [UnitTest]
    public void TestOneEdgeZeroWalking () {
        // When one ingoing edge is zero, And should never pass
        Edge testEdges = new Edge(nodePrime, node1, Edge.Types.Default);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdges.Marked);
    }

    [UnitTest]
    public void TestOneEdgeOneWalking () {
        // When one ingoing edge goes 1, ANd should never pass
        Edge testEdge = new Edge(nodePrime, node1, Edge.Types.Default);
        // A pulse built on the reverse edge travels from the far node toward nodePrime, so it
        // counts as input to the And node.
        Pulse p1 = new Pulse(testEdge.Reverse);
        // 960 is the step at which the pulse counts as arrived; shorter walks leave it still on
        // the edge.
        p1.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdge.Marked);
    }

    [UnitTest]
    public void TestOneEdgeMultiplePulses () {
        // When one ingoing edge goes multiple pulses, And should never pass
        Edge testEdge = new Edge(nodePrime, node1, Edge.Types.Default);
        Pulse p1 = new Pulse(testEdge.Reverse);
        // Walks of 480 and 720 stop short of 960, so neither pulse has reached the node yet.
        p1.Walk(480);
        Pulse p2 = new Pulse(testEdge.Reverse);
        p2.Walk(720);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdge.Marked);
        // Even a pulse that arrives changes nothing, since with one edge there is no other edge to
        // send it on.
        Pulse p3 = new Pulse(testEdge.Reverse);
        p3.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdge.Marked);
    }

    [UnitTest]
    public void TestTwoEdgesZeroWalking () {
        // When both ingoing edges are zero, And should never pass
        Edge testEdges1 = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdges2 = new Edge(nodePrime, node2, Edge.Types.Default);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdges1.Marked);
        Assert.False(testEdges2.Marked);
    }

    [UnitTest]
    public void TestTwoEdgesOneWalking () {
        // When only one ingoing edge is 1, And should never pass
        Edge testEdges1 = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdges2 = new Edge(nodePrime, node2, Edge.Types.Default);
        Pulse p1 = new Pulse(testEdges1.Reverse);
        p1.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdges1.Marked);
        Assert.False (testEdges2.Marked);
    }

    [UnitTest]
    public void TestTwoEdgesTwoWalking () {
        // When both ingoing edges are 1, And should be marked itself
        Edge testEdge = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdge2 = new Edge(nodePrime, node2, Edge.Types.Default);
        Pulse p1 = new Pulse(testEdge.Reverse);
        p1.Walk(960);
        Pulse p2 = new Pulse(testEdge2.Reverse);
        p2.Walk(960);
        // With two edges both carrying input, no edge is left free to send on, so the node itself
        // is marked instead.
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdge.Marked);
        Assert.False(testEdge2.Marked);
        // This is the only case where the And node's own Marked flag is checked.
        Assert.True(nodePrime.Behaviour.Marked);
    }



    [UnitTest]
    public void TestThreeEdgesZeroWalking () {
        // When all three ingoing edges are zero, And should never pass
        Edge testEdges1 = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdges2 = new Edge(nodePrime, node2, Edge.Types.Default);
        Edge testEdges3 = new Edge(nodePrime, node3, Edge.Types.Default);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdges1.Marked);
        Assert.False(testEdges2.Marked);
        Assert.False(testEdges3.Marked);
    }

    [UnitTest]
    public void TestThreeEdgesOneWalking () {
        // When only one ingoing edge is 1, And should never pass
        Edge testEdge = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdge2 = new Edge(nodePrime, node2, Edge.Types.Default);
        Edge testEdge3 = new Edge(nodePrime, node3, Edge.Types.Default);
        Pulse p1 = new Pulse(testEdge.Reverse);
        p1.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdge.Marked);
        Assert.False(testEdge2.Marked);
        Assert.False(testEdge3.Marked);
    }

    /// <summary>
    /// Inputs arrive on edges 1 and 3, leaving edge 2 as the one free edge that gets the output.
    /// </summary>
    [UnitTest]
    public void TestThreeEdgesTwoWalking () {
        // When two ingoing edges are 1, And should pass 1 to the remaining edge
        Edge testEdge = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdge2 = new Edge(nodePrime, node2, Edge.Types.Default);
        Edge testEdge3 = new Edge(nodePrime, node3, Edge.Types.Default);
        Pulse p1 = new Pulse(testEdge.Reverse);
        p1.Walk(960);
        Pulse p2 = new Pulse(testEdge3.Reverse);
        p2.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdge.Marked);
        Assert.True(testEdge2.Marked);
        Assert.False(testEdge3.Marked);
    }

    /// <summary>
    /// Every edge carries input, so there is nowhere left to send, and nothing is marked.
    /// </summary>
    [UnitTest]
    public void TestThreeEdgesThreeWalking () {
        // When all three ingoing edges are 1, And should mark none of them
        Edge testEdge = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdge2 = new Edge(nodePrime, node2, Edge.Types.Default);
        Edge testEdge3 = new Edge(nodePrime, node3, Edge.Types.Default);
        Pulse p1 = new Pulse(testEdge.Reverse);
        p1.Walk(960);
        Pulse p2 = new Pulse(testEdge2.Reverse);
        p2.Walk(960);
        Pulse p3 = new Pulse(testEdge3.Reverse);
        p3.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdge.Marked);
        Assert.False(testEdge2.Marked);
        Assert.False(testEdge3.Marked);
    }




}
