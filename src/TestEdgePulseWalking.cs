/*
 * Tests of how a pulse moves along an edge. A pulse makes WalkingReal true. Walk moves t from 0
 * toward 1 while speed scales progress. TicksAhead reports the overshoot past the end and
 * TicksRemaining the distance left. The expected values match 960 ticks per edge at speed 1.
 */
using SharpUnit;

public class TestEdgePulseWalking : TestCase
{
    Edge edge;

    public override void SetUp()
    {
        Node nodeA = new Node();
        Node nodeB = new Node();
        edge = new Edge(nodeA, nodeB, Edge.Types.Default);
    }

    public override void TearDown()
    {
        base.TearDown();
    }

    [UnitTest]
    public void TestWalkingNoPulses()
    {
        Assert.False(edge.WalkingReal);
    }

    [UnitTest]
    public void TestWalkingOnePulse()
    {
        new Pulse(edge);
        // Creating a pulse on the edge is enough to make it count as walking.
        Assert.True(edge.WalkingReal);
    }

    [UnitTest]
    public void TestPulseComplete()
    {
        var walkStartTick = new Tick(0, 0, 0);
        var tickLength = 600;


        var firstPulse = new Pulse(edge);
        firstPulse.StartWalk(walkStartTick, tickLength);
        firstPulse.Walk(new Tick(400, 400, 0));
        Assert.Equal(1f, firstPulse.t);
        // 600 ticks from StartWalk plus a 400-tick step give 1000, which is 40 past 960, with t
        // held at 1.
        Assert.Equal(40, firstPulse.TicksAhead());

        var secondPulse = new Pulse(edge);
        secondPulse.speed = 2f;
        secondPulse.StartWalk(walkStartTick, 300);
        secondPulse.Walk(new Tick(600, 300));
        Assert.Equal(120, secondPulse.TicksAhead());

        var thirdPulse = new Pulse(edge);
        thirdPulse.StartWalk(walkStartTick, tickLength);
        thirdPulse.Walk(new Tick(399 + 600, 399));
        // 600 + 399 − 960 = 39 ticks ahead.
        Assert.Equal(39, thirdPulse.TicksAhead());
    }

    [UnitTest]
    public void TestStartWalkBeyondSpeed()
    {
        var pulse = new Pulse(edge);
        pulse.speed = 2;
        System.Exception caughtEx = null;
        try
        {
            // At speed 2 a 600-tick start would cover 1200 ticks, more than the edge, and
            // StartWalk is expected to throw.
            pulse.StartWalk(new Tick(), 600);
        }
        catch (System.Exception e)
        {
            caughtEx = e;
        }
        Assert.NotNull(caughtEx);
    }

    [UnitTest]
    public void TestPulseDistanceRemaining()
    {
        var pulseA = new Pulse(edge);
        pulseA.Walk(new Tick(600, 600));
        // 960 − 600 = 360 ticks left.
        Assert.Equal(360, pulseA.TicksRemaining);

        var pulseB = new Pulse(edge);
        pulseB.speed = 2f;
        pulseB.Walk(new Tick(259, 259));
        // At speed 2, 259 ticks cover 518, leaving 960 − 518 = 442.
        Assert.Equal(442, pulseB.TicksRemaining);
    }

    [UnitTest]
    public void TestPulseAlmostComplete()
    {
        var pulse = new Pulse(edge);
        // 959 ticks stops one short of the end, so t must stay below 1.
        pulse.Walk(new Tick(959, 959));
        Assert.True(pulse.t < 1f);
    }
}
