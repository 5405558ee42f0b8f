/*
 * Unit tests for AudioEventList, a queue of AudioEvent values ordered by tick. SetUp builds a new
 * list before each test, so writes never carry over between tests. The tests check three things.
 * Dequeue(limit) returns the earliest event whose tick is at most limit and removes it. Dequeue
 * returns null when no event qualifies. Events written in any order come back sorted.
 */
using SharpUnit;

public class TestAudioEventList : TestCase
{
    /// <summary>
    /// Recreated in SetUp, so each test starts with an empty list.
    /// </summary>
    AudioEventList eventList;

    public override void SetUp()
    {
        eventList = new AudioEventList();
    }

    [UnitTest]
    public void TestReadItemRemovedFromList()
    {
        eventList.Write(new AudioEvent(0));

        // The tick 0 event is removed by the first Dequeue, so the second call finds nothing and
        // returns null.
        Assert.NotNull(eventList.Dequeue(50));
        Assert.Null(eventList.Dequeue(50));
    }

    [UnitTest]
    public void TestReadOnlyUpTillSample()
    {
        eventList.Write(new AudioEvent(100));
        eventList.Write(new AudioEvent(200));
        eventList.Write(new AudioEvent(300));

        // Tick 200 equals the limit and is still returned, so the limit is inclusive; the 300
        // event stays queued.
        Assert.NotNull(eventList.Dequeue(200));
        Assert.NotNull(eventList.Dequeue(200));
        Assert.Null(eventList.Dequeue(200));
    }

    [UnitTest]
    public void TestAddIsSorted()
    {
        eventList.Write(new AudioEvent(300));
        eventList.Write(new AudioEvent(350));
        eventList.Write(new AudioEvent(100));
        eventList.Write(new AudioEvent(400));
        eventList.Write(new AudioEvent(300));
        eventList.Write(new AudioEvent(80));
        eventList.Write(new AudioEvent(350));

        // A limit of 1000 is above every tick, so only the order decides what comes out; the
        // duplicate 300 and 350 ticks each come out twice.
        Assert.Equal(80, eventList.Dequeue(1000).Tick);
        Assert.Equal(100, eventList.Dequeue(1000).Tick);
        Assert.Equal(300, eventList.Dequeue(1000).Tick);
        Assert.Equal(300, eventList.Dequeue(1000).Tick);
        Assert.Equal(350, eventList.Dequeue(1000).Tick);
        Assert.Equal(350, eventList.Dequeue(1000).Tick);
        Assert.Equal(400, eventList.Dequeue(1000).Tick);
    }

    [UnitTest]
    public void TestWriteAndDequeue()
    {
        Assert.Null(eventList.Dequeue(100));
        eventList.Write(new AudioEvent(250));
        eventList.Write(new AudioEvent(80));
        
        // 80 ≤ 120 comes out, while 250 waits until the limit reaches 260; the later 270 does not
        // jump ahead of it.
        Assert.Equal(80, eventList.Dequeue(120).Tick);
        eventList.Write(new AudioEvent(270));
        
        Assert.Equal(250, eventList.Dequeue(260).Tick);
    }

    [UnitTest]
    public void TestWriteNextLessThanCurrentMoreThanPrevious()
    {
        // These insertion tests make no assertion; they pass as long as placing a tick between
        // existing ones does not throw.
        eventList.Write(new AudioEvent(300));
        eventList.Write(new AudioEvent(600));
        eventList.Write(new AudioEvent(400));
    }

    [UnitTest]
    public void TestWriteNextMoreThanCurrentLessThanNext()
    {
        eventList.Write(new AudioEvent(600));
        eventList.Write(new AudioEvent(300));
        eventList.Write(new AudioEvent(400));
    }

}
