/*
 * Tests of Edge.CheckShortCircuit, which reports whether pulses on an edge meet. SetUp joins two
 * nodes with relay behaviours by a Default edge. Pulses made on edge travel from A to B, and those
 * made on edge.Reverse travel the other way. Each test places pulses by setting t, calling Walk or
 * calling StartWalk, and then asks both directions for the result. A walk of 960 ticks spans the
 * whole edge at speed 1.
 */
using SharpUnit;
using UnityEngine;

public class TestEdgeCheckShortCircuit : TestCase
{
    Edge edge;
	Graph graph;

    public override void SetUp()
    {
        Node nodeA = new Node();
        Node nodeB = new Node();

		nodeA.Behaviour = new NodeRelayBehaviour(nodeA);
		nodeB.Behaviour = new NodeRelayBehaviour(nodeB);

		edge = new Edge(nodeA, nodeB, Edge.Types.Default);
    }

    public override void TearDown()
    {
        base.TearDown();
    }

	[UnitTest]
    public void TestNoPulses()
    {
		// With no pulses there is nothing to collide.
		Assert.False(edge.CheckShortCircuit());
    }

	[UnitTest]
    public void TestWalkingOnePulseSwitch()
    {
		var pulse = new Pulse(edge);
		// A single pulse pushed straight to the far end does not short-circuit on its own.
		pulse.t = 1;
		Assert.False(edge.CheckShortCircuit());
    }

	[UnitTest]
    public void TestReverseOnePulse()
    {
		var pulseA = new Pulse(edge.Reverse);

		Assert.False(edge.CheckShortCircuit());
		Assert.False(edge.Reverse.CheckShortCircuit());

		// The reverse pulse walks the full 960 ticks, which alone is still no short circuit.
		pulseA.Walk(960);

		Assert.False(edge.CheckShortCircuit());
		Assert.False(edge.Reverse.CheckShortCircuit());

		var pulseB = new Pulse(edge);

		Assert.False(edge.CheckShortCircuit());
		Assert.False(edge.Reverse.CheckShortCircuit());

		// Once a forward pulse is halfway, at 480 of 960, it meets the reverse pulse, and both
		// directions report it.
		pulseB.Walk(480);

		Assert.True(edge.CheckShortCircuit());
		Assert.True(edge.Reverse.CheckShortCircuit());
    }

	[UnitTest]
    public void TestTwoPulses()
    {
		var pulseA = new Pulse(edge);
		var pulseB = new Pulse(edge.Reverse);

		// After 576 ticks each, the pulses sit at 576 and 960 − 576 = 384 from A, so they have
		// crossed and the second check is true.
		pulseA.Walk(Mathf.RoundToInt(576));

		Assert.False(edge.CheckShortCircuit());

		pulseB.Walk(Mathf.RoundToInt(576));

		Assert.True(edge.CheckShortCircuit());
    }

	[UnitTest]
    public void TestTwoPulsesMaxDelta()
    {
		var pulseA = new Pulse(edge);
		var pulseB = new Pulse(edge.Reverse);

		Assert.False(edge.CheckShortCircuit());
		Assert.False(edge.Reverse.CheckShortCircuit());

		pulseA.Walk(960);
		// Walking B twice the edge length still counts as meeting A.
		pulseB.Walk(1920);

		Assert.True(edge.CheckShortCircuit());
		Assert.True(edge.Reverse.CheckShortCircuit());
    }

	[UnitTest]
    public void TestTwoPulsesAlreadyPassed()
    {
		var pulseA = new Pulse(edge);
		var pulseB = new Pulse(edge.Reverse);

		Assert.False(edge.CheckShortCircuit());
		Assert.False(edge.Reverse.CheckShortCircuit());

		// Both pulses start together and advance by the same amount; the test expects neither
		// direction to report a short circuit.
		pulseA.StartWalk(600);
		pulseB.StartWalk(600);

		Assert.False(edge.CheckShortCircuit());

		pulseA.Walk(100);
		pulseB.Walk(100);

		Assert.False(edge.CheckShortCircuit());
		Assert.False(edge.Reverse.CheckShortCircuit());
    }

	[UnitTest]
    public void TestTwoPulsesSameEdgeNoOverlap()
    {
		var pulseA = new Pulse(edge);
		var pulseB = new Pulse(edge);
		// Two same-direction pulses at different starts that then move by equal deltas keep their
		// gap and never overlap.
		pulseA.StartWalk(480);

		Assert.False(edge.CheckShortCircuit());
		var delta = 120;
		pulseA.Walk(delta);
		pulseB.Walk(delta);
		Assert.False(edge.CheckShortCircuit());
    }

	[UnitTest]
    public void TestTwoPulsesSameEdgeOverlap()
    {
		var pulseA = new Pulse(edge);
		var pulseB = new Pulse(edge);

		pulseA.StartWalk(480);
		pulseB.StartWalk(300);

		Assert.False(edge.CheckShortCircuit());
		var delta = 200;
		pulseA.Walk(delta);
		pulseB.Walk(delta);
		Assert.False(edge.CheckShortCircuit());
		// Doubling B's speed lets it close on A, so after the next 200-tick step the
		// same-direction pulses overlap and a short circuit is reported.
		pulseB.speed = 2;

		pulseA.Walk(delta);
		pulseB.Walk(delta);
		Assert.True(edge.CheckShortCircuit());
    }

}
