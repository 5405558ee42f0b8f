/*
 * Tests Metronome timing. SetUp adds a Metronome to a new GameObject. DefaultSetup sets 120 bpm in
 * 4/4, turns off lookahead and calls Setup with 48000 samples per second. The tests then check
 * samplesPerTick, and tickTime after Play and Tick(seconds).
 */
using SharpUnit;
using UnityEngine;

public class TestMetronome : TestCase
{
    Metronome metronome;

    public override void SetUp()
    {
        var go = new GameObject("AudioEngineDummy");
        metronome = go.AddComponent<Metronome>();
    }

    public override void TearDown()
    {
        GameObject.Destroy(metronome.gameObject);
        metronome = null;
    }

    void DefaultSetup()
    {
        metronome.bpm = 120;
        metronome.timeSigNumBeats = 4;
        metronome.timeSigBeatVal = 4;
        // The expectations count ticks from the Play time itself, without the scheduling lookahead.
        metronome.startLookahead = 0;
        metronome.lookAhead = 0;
        // At 120 bpm a beat is 24000 samples, and 25 samples per tick gives 960 ticks per beat, or
        // 1920 ticks per second.
        metronome.Setup(48000, 0);
    }

    [UnitTest]
    public void TestWholeTimeValues()
    {
        DefaultSetup();

        Assert.True(System.Math.Abs(metronome.samplesPerTick - 25f) < Mathf.Epsilon);
    }

    [UnitTest]
    public void TestOddTimeValues()
    {
        metronome.bpm = 133f;
        metronome.timeSigNumBeats = 6;
        metronome.timeSigBeatVal = 8;
        metronome.Setup(22000, 0);

        // The expected value equals 22000 × 60 / 133 / 480.
        Assert.True(System.Math.Abs(metronome.samplesPerTick - 20.676917293233082) < 0.001f);
    }

    [UnitTest]
    public void TestUpdateRoutine()
    {
        DefaultSetup();
        metronome.Play(0);
        Assert.True(System.Math.Abs(0 - metronome.absoluteTickTime) < Mathf.Epsilon);
        // One second after Play(0) is 1 × 1920 = 1920 ticks.
        metronome.Tick(1);
        Assert.Equal(1920, metronome.tickTime);
        metronome.Tick(2);
        Assert.Equal(3840, metronome.tickTime);
        metronome.Tick(2);
        // Calling Tick again with the same time leaves tickTime unchanged.
        Assert.Equal(3840, metronome.tickTime);
        metronome.Tick(2.021333333333333);
        // 2.0213333 × 1920 = 3880.96, which the expected value rounds to 3881; the next two steps
        // give 3921.92 → 3922 and 4003.84 → 4004.
        Assert.Equal(3881, metronome.tickTime);
        metronome.Tick(2.042666666666667);
        Assert.Equal(3922, metronome.tickTime);
        metronome.Tick(2.0853333333333333);
        Assert.Equal(4004, metronome.tickTime);
    }

    [UnitTest]
    public void TestNoZeroStart()
    {
        DefaultSetup();
        metronome.Play(3.555);
        metronome.Tick(4);
        // Ticks count from the Play time, not from zero: (4 − 3.555) × 1920 = 854.4 → 854.
        Assert.Equal(854, metronome.tickTime);
    }
}
