/*
 * Tests of how an edge keeps its Pulses list. Constructing a Pulse registers it on the edge.
 * AddPulse on an already registered pulse neither duplicates it nor changes its t. Destroy or
 * RemovePulse take a pulse off, and RemoveAllPulses empties the list. CheckPulse(hub) reports a
 * pulse sitting at that end, and CheckPulse(int) reports one at a tick position.
 */
using SharpUnit;
using UnityEngine;
public class TestEdgeReferencePulses : TestCase
{
    Edge edge;

    public override void SetUp()
    {
        Node nodeA = new Node();
        Node nodeB = new Node();

        edge = new Edge(nodeA.Hub, nodeB.Hub, Edge.Types.Default);
    }

    [UnitTest]
    public void TestAddNonReferencedPulse()
    {
        Assert.Equal(0, edge.Pulses.Count);
        new Pulse(edge);
        Assert.Equal(1, edge.Pulses.Count);
    }

    [UnitTest]
    public void TestAddReferencedPulse()
    {
        Assert.Equal(0, edge.Pulses.Count);
        var pulse = new Pulse(edge);
        Assert.Equal(1, edge.Pulses.Count);
        // The constructor already registered the pulse, so this AddPulse must not add a second
        // entry.
        edge.AddPulse(pulse);
        Assert.Equal(1, edge.Pulses.Count);
    }

    [UnitTest]
    public void TestAddPulseTisZero()
    {
        var pulse = new Pulse(edge);
        Assert.Equal(0f, pulse.t);
        // Adding the pulse again leaves t where it was.
        edge.AddPulse(pulse);
        Assert.Equal(0f, pulse.t);
    }

    [UnitTest]
    public void TestAddPulseAtTisNumber()
    {
        var pulse = new Pulse(edge);
        pulse.t = 0.75f;
        Assert.Equal(0.75f, pulse.t);
        pulse = new Pulse(edge);
        pulse.t = 1f;
        Assert.Equal(1f, pulse.t);
    }

    [UnitTest]
    public void TestCheckPulseAtStartNode()
    {
        new Pulse(edge);
        // A new pulse starts at t = 0, which is HubA on a forward edge.
        Assert.True(edge.CheckPulse(edge.HubA));
        Assert.False(edge.CheckPulse(edge.HubB));
    }

    [UnitTest]
    public void TestCheckPulseAtEndNode()
    {
        // Walking the full 960 ticks carries the pulse to HubB.
        new Pulse(edge).Walk(960);
        Assert.False(edge.CheckPulse(edge.HubA));
        Assert.True(edge.CheckPulse(edge.HubB));
    }

    [UnitTest]
    public void TestCheckPulseAtEndOfReverseEdge()
    {
        new Pulse(edge.Reverse);
        // On the reverse edge travel starts at HubB, so a new pulse there sits at HubB.
        Assert.True(edge.Reverse.CheckPulse(edge.HubB));
        Assert.False(edge.Reverse.CheckPulse(edge.HubA));
    }

    [UnitTest]
    public void TestCheckPulseNonReferencedNode()
    {
        new Pulse(edge).t = 1f;
        // A hub that is not an end of this edge is expected to raise this exception;
        // ExpectException is set before the call that raises it.
        Assert.ExpectException(new System.Exception("That node does not reference this edge. Check pulse will always be false"));
        Assert.False(edge.CheckPulse(new Hub(new Node())));
    }

    [UnitTest]
    public void TestCheckPulseAtPosition()
    {
        new Pulse(edge).Walk(Mathf.RoundToInt(192));
        new Pulse(edge).Walk(Mathf.RoundToInt(720));
        new Pulse(edge).Walk(Mathf.RoundToInt(96));
        // Each true query matches a tick a pulse was walked to; 480 and 0 have no pulse.
        Assert.True(edge.CheckPulse(192));
        Assert.True(edge.CheckPulse(720));
        Assert.False(edge.CheckPulse(480));
        Assert.False(edge.CheckPulse(0));
        Assert.True(edge.CheckPulse(96));
    }


    [UnitTest]
    public void TestRemoveReferencedPulse()
    {
        var pulse = new Pulse(edge);
        Assert.Equal(1, edge.Pulses.Count);
        pulse.Destroy();
        Assert.Equal(0, edge.Pulses.Count);
    }

    [UnitTest]
    public void TestRemoveNonReferencedPulse()
    {
        Assert.Equal(0, edge.Pulses.Count);
        var pulse = new Pulse(edge);

        // RemovePulse takes off a pulse that its constructor added, just as Destroy does.
        edge.RemovePulse(pulse);

        Assert.Equal(0, edge.Pulses.Count);
    }

    [UnitTest]
    public void TestRemoveAllPulses()
    {
        for (int i = 0; i < 10; i++)
        {
            new Pulse(edge);
        }

        Assert.Equal(10, edge.Pulses.Count);
        edge.RemoveAllPulses();
        Assert.Equal(0, edge.Pulses.Count);
    }

    [UnitTest]
    public void TestRemoveAllPulsesLenghtIsZero()
    {
        Assert.Equal(0, edge.Pulses.Count);
        // Clearing an empty list must simply not throw.
        edge.RemoveAllPulses();
    }
}
