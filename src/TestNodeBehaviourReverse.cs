using SharpUnit;

/// <summary>
/// Reverse nodes send each arrived pulse back along the same edge it came in on and leave the other
/// edges alone.
/// </summary>
public class TestNodeBehaviourReverse : TestCase {
    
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
        nodePrime.Behaviour = new NodeReverseBehaviour(nodePrime);
        data = new GraphData();
    }

    public override void TearDown () {
        base.TearDown();
    }

    [UnitTest]
    public void TestOneEdgeZeroWalking () {
        // When one ingoing edge is zero, Reverse should never pass
        Edge testEdges = new Edge(nodePrime, node1, Edge.Types.Default);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdges.Marked);
    }

    [UnitTest]
    public void TestOneEdgeOneWalking () {
        // When one ingoing edge goes 1, Reverse should pass it back
        Edge testEdge = new Edge(nodePrime, node1, Edge.Types.Default);
        // The arriving pulse on the single edge is returned on that edge, so it ends up marked.
        Pulse p1 = new Pulse(testEdge.Reverse);
        p1.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.True(testEdge.Marked);
    }

    [UnitTest]
    // When one ingoing edge goes 1, but not through
    public void TestOneEdgeMultiplePulses () {
        Edge testEdge = new Edge(nodePrime, node1, Edge.Types.Default);
        Pulse p1 = new Pulse(testEdge.Reverse);
        // Neither the 480 nor the 720 walk has arrived, so the first Mark leaves the edge clear.
        p1.Walk(480);
        Pulse p2 = new Pulse(testEdge.Reverse);
        p2.Walk(720);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdge.Marked);
        // Once a pulse reaches 960, the same edge is marked on the next Mark call.
        Pulse p3 = new Pulse(testEdge.Reverse);
        p3.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.True(testEdge.Marked);
    }

    [UnitTest]
    public void TestTwoEdgesZeroWalking () {
        // When both ingoing edges are zero, Reverse should never pass
        Edge testEdges1 = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdges2 = new Edge(nodePrime, node2, Edge.Types.Default);
        nodePrime.Behaviour.Mark(data);
        Assert.False(testEdges1.Marked);
        Assert.False(testEdges2.Marked);
    }

    [UnitTest]
    public void TestTwoEdgesOneWalking () {
        // When one of the edges outgoing is 1, Reverse should ALSO pass a 1
        Edge testEdges1 = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdges2 = new Edge(nodePrime, node2, Edge.Types.Default);
        // Only the edge that carried input is marked; edge 2 stays clear.
        Pulse p1 = new Pulse(testEdges1.Reverse);
        p1.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.True(testEdges1.Marked);
        Assert.False(testEdges2.Marked);
    }

    [UnitTest]
    public void TestTwoEdgesTwoWalking () {
        //  When both edges outgoing are 1, Reverse should pass 1 back on both
        Edge testEdge = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdge2 = new Edge(nodePrime, node2, Edge.Types.Default);
        Pulse p1 = new Pulse(testEdge.Reverse);
        p1.Walk(960);
        // Each edge that carries input is answered on its own, so both end up marked.
        Pulse p2 = new Pulse(testEdge2.Reverse);
        p2.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.True(testEdge.Marked);
        Assert.True(testEdge2.Marked);
    }

    [UnitTest]
    public void TestThreeEdgesZeroWalking () {
        // When all three ingoing edges are zero, Reverse should NOT pass 1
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
        // When one edge passes 1, Reverse should pass 1 back on that edge only
        Edge testEdge = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdge2 = new Edge(nodePrime, node2, Edge.Types.Default);
        Edge testEdge3 = new Edge(nodePrime, node3, Edge.Types.Default);
        // A pulse on edge 1 marks edge 1 only, even with two more edges present.
        Pulse p1 = new Pulse(testEdge.Reverse);
        p1.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.True(testEdge.Marked);
        Assert.False(testEdge2.Marked);
        Assert.False(testEdge3.Marked);
    }

    [UnitTest]
    public void TestThreeEdgesTwoWalking () {
        // When two of the ingoing edges are 1, Reverse should pass 1 back on those edges only
        Edge testEdge = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdge2 = new Edge(nodePrime, node2, Edge.Types.Default);
        Edge testEdge3 = new Edge(nodePrime, node3, Edge.Types.Default);
        Pulse p1 = new Pulse(testEdge.Reverse);
        p1.Walk(960);
        // Inputs on edges 1 and 3 mark exactly those two edges; edge 2 stays clear.
        Pulse p2 = new Pulse(testEdge3.Reverse);
        p2.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.True(testEdge.Marked);
        Assert.False(testEdge2.Marked);
        Assert.True(testEdge3.Marked);
    }

    [UnitTest]
    public void TestThreeEdgesThreeWalking () {
        // When three edges outgoing are 1, Reverse should pass 1
        Edge testEdge = new Edge(nodePrime, node1, Edge.Types.Default);
        Edge testEdge2 = new Edge(nodePrime, node2, Edge.Types.Default);
        Edge testEdge3 = new Edge(nodePrime, node3, Edge.Types.Default);
        // Unlike And and Relay, Reverse marks every edge here, because each one carried its own
        // input.
        Pulse p1 = new Pulse(testEdge.Reverse);
        p1.Walk(960);
        Pulse p2 = new Pulse(testEdge2.Reverse);
        p2.Walk(960);
        Pulse p3 = new Pulse(testEdge3.Reverse);
        p3.Walk(960);
        nodePrime.Behaviour.Mark(data);
        Assert.True(testEdge.Marked);
        Assert.True(testEdge2.Marked);
        Assert.True(testEdge3.Marked);
    }




}
