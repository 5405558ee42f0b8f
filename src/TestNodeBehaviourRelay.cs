using SharpUnit;

/// <summary>
/// Relay nodes pass any arrived pulse on to every edge that did not carry one in.
/// </summary>
public class TestNodeBehaviourRelay : TestCase {
    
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
        nodePrime.Behaviour = new NodeRelayBehaviour(nodePrime);
        data = new GraphData();
    }

    public override void TearDown () {
        base.TearDown();
    }

    [UnitTest]
    public void TestOneEdgeZeroWalking () {
        // When one ingoing edge is zero, Relay should never pass
        Edge testEdges = new Edge(nodePrime, node1, Edge.Types.Default);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdges.Marked);
    }

    [UnitTest]
    public void TestOneEdgeOneWalking () {
        // When one ingoing edge goes 1, Relay should never pass
        Edge testEdge = new Edge(nodePrime, node1, Edge.Types.Default);
        // A lone edge has no other edge to relay to, so an arrived pulse goes nowhere.
        Pulse p1 = new Pulse(testEdge.Reverse);
        p1.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdge.Marked);
    }

    [UnitTest]
    // When one ingoing edge goes 1, but not through
    public void TestOneEdgeMultiplePulses () {
        Edge testEdge = new Edge(nodePrime, node1, Edge.Types.Default);
        Pulse p1 = new Pulse(testEdge.Reverse);
        // Pulses stopped at 480 and 720 have not arrived; the one that reaches 960 still has no
        // other edge to use.
        p1.Walk(480);
        Pulse p2 = new Pulse(testEdge.Reverse);

        p2.Walk(720);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdge.Marked);
        Pulse p3 = new Pulse(testEdge.Reverse);
        p3.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdge.Marked);
    }

    [UnitTest]
    public void TestTwoEdgesZeroWalking () {
        // When both ingoing edges are zero, Relay should never pass
        Edge testEdges1 = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdges2 = new Edge(nodePrime, node2, Edge.Types.Default);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdges1.Marked);
        Assert.False(testEdges2.Marked);
    }

    [UnitTest]
    public void TestTwoEdgesOneWalking () {
        // When one of the edges outgoing is 1, Relay should pass a 1
        Edge testEdges1 = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdges2 = new Edge(nodePrime, node2, Edge.Types.Default);
        // The pulse comes in on edge 1, so edge 2 is the only one relayed to.
        Pulse p1 = new Pulse(testEdges1.Reverse);
        p1.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdges1.Marked);
        Assert.True (testEdges2.Marked);
    }

    [UnitTest]
    public void TestTwoEdgesTwoWalking () {
        //  When both edges are 1, Relay should not pass a 1
        Edge testEdge = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdge2 = new Edge(nodePrime, node2, Edge.Types.Default);
        Pulse p1 = new Pulse(testEdge.Reverse);
        p1.Walk(960);
        // When both edges carry input, no edge is left that has not already received a pulse.
        Pulse p2 = new Pulse(testEdge2.Reverse);
        p2.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdge.Marked);
        Assert.False(testEdge2.Marked);
    }

    [UnitTest]
    public void TestThreeEdgesZeroWalking () {
        // When all three ingoing edges are zero,  Relay should NOT pass 1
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
        // When one ingoing edge is 1, Relay should pass 1 to the other edges
        Edge testEdge = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdge2 = new Edge(nodePrime, node2, Edge.Types.Default);
        Edge testEdge3 = new Edge(nodePrime, node3, Edge.Types.Default);
        // One input fans out to both remaining edges, not just one of them.
        Pulse p1 = new Pulse(testEdge.Reverse);
        p1.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdge.Marked);
        Assert.True(testEdge2.Marked);
        Assert.True(testEdge3.Marked);
    }

    [UnitTest]
    public void TestThreeEdgesTwoWalking () {
        // When two ingoing edges are 1, Relay should pass 1 to the remaining edge
        Edge testEdge = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdge2 = new Edge(nodePrime, node2, Edge.Types.Default);
        Edge testEdge3 = new Edge(nodePrime, node3, Edge.Types.Default);
        Pulse p1 = new Pulse(testEdge.Reverse);
        p1.Walk(960);
        // Inputs on edges 1 and 3 leave only edge 2 to relay to.
        Pulse p2 = new Pulse(testEdge3.Reverse);
        p2.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdge.Marked);
        Assert.True(testEdge2.Marked);
        Assert.False(testEdge3.Marked);
    }

    [UnitTest]
    public void TestThreeEdgesThreeWalking () {
        // When all three ingoing edges are 1, Relay should not pass 1
        Edge testEdge = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdge2 = new Edge(nodePrime, node2, Edge.Types.Default);
        Edge testEdge3 = new Edge(nodePrime, node3, Edge.Types.Default);
        Pulse p1 = new Pulse(testEdge.Reverse);
        p1.Walk(960);
        Pulse p2 = new Pulse(testEdge2.Reverse);
        p2.Walk(960);
        Pulse p3 = new Pulse(testEdge3.Reverse);
        p3.Walk(960);
        // With every edge carrying input, no edge is marked.
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdge.Marked);
        Assert.False(testEdge2.Marked);
        Assert.False(testEdge3.Marked);
    }




}
