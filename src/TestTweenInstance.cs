/*
 * Tests of TweenInstance, a tween whose t runs between 0 and 1 over duration seconds as Run(delta)
 * is called. SetUp makes a one-second tween. It subscribes handlers that count updates and flag
 * start, reverse start, completion and reverse completion, and TearDown kills the tween. Each test
 * drives Play, Reverse, Pause, Stop, Resume and Run with fixed deltas. It then checks t, Running,
 * Complete and which events fired.
 */
using SharpUnit;
using UnityEngine;
using MonsterLove;

public class TestTweenInstance : TestCase
{

    TweenInstance tween;
    /// <summary>
    /// Event counters and flags, reset in SetUp and written only by the handlers below.
    /// </summary>
    int updateCount;
    bool startFired;
    bool startReverseFired;
    bool completeFired;
    bool completeReverseFired;

    public override void SetUp()
    {
        tween = new TweenInstance();
        tween.duration = 1f;
        updateCount = 0;
        completeFired = false;
        startFired = false;
        startReverseFired = false;
        completeReverseFired = false;
        tween.Started += OnStart;
        tween.StartedReverse += OnStartReverse;
        tween.Updated += OnUpdate;
        tween.Completed += OnComplete;
        tween.CompletedReverse += OnCompleteReverse;
    }

    public override void TearDown()
    {
        tween.Kill();
    }

    /// <summary>
    /// Compares within 1e-7 and logs both values on a mismatch; used where t is reached by repeated
    /// subtraction.
    /// </summary>
    bool CompareFloat(float wanted, float got)
    {
        float eps = 0.0000001f;
        var pass = System.Math.Abs(wanted - got) < eps;
        if (!pass)
        {
            Debug.Log("Test: Floats are unequal, wanted: " + wanted + ", got: " + got);
        }
        return pass;
    }

    void OnUpdate(float t)
    {
        updateCount++;
    }

    void OnStart()
    {
        startFired = true;
    }

    void OnComplete()
    {
        completeFired = true;
    }

    void OnStartReverse()
    {
        startReverseFired = true;
    }

    void OnCompleteReverse()
    {
        completeReverseFired = true;
    }

    [UnitTest]
    public void TestTimeIncrement()
    {
        tween.duration = 5;
        Assert.False(tween.Running);
        tween.Play(false);
        Assert.True(tween.Running);
        Assert.Equal(0f, tween.t);
        // With a duration of 5, each one-second Run adds 0.2 to t.
        tween.Run(1f);
        Assert.Equal(0.2f, tween.t);
        tween.Run(1f);
        Assert.Equal(0.4f, tween.t);
        tween.Run(1f);
        Assert.Equal(0.6f, tween.t);
        tween.Run(1f);
        Assert.Equal(0.8f, tween.t);
        // 0.8 + 1.5 / 5 = 1.1 is clamped to 1 and the tween stops; the extra Run leaves t at 1.
        tween.Run(1.5f);
        Assert.Equal(1f, tween.t);
        tween.Run(1.5f);
        Assert.Equal(1f, tween.t);
        Assert.False(tween.Running);
    }

    [UnitTest]
    public void TestZeroDuration()
    {
        tween.duration = 0;
        // With zero duration, Play completes at once: start, one update and complete all fire
        // without any Run.
        tween.Play(false);
        Assert.True(tween.Complete);
        Assert.True(startFired);
        Assert.Equal(1, updateCount);
        Assert.True(completeFired);
    }

    [UnitTest]
    public void TestUpdateCalledOnFirstFrame()
    {
        // Play itself raises Updated once, before any Run.
        tween.Play(false);
        Assert.True(startFired);
        Assert.Equal(1, updateCount);
    }

    [UnitTest]
    public void TestReverseIncrement()
    {
        tween.duration = 5;
        // Reverse with no argument starts from t = 1 and raises StartedReverse.
        tween.Reverse();
        Assert.True(startReverseFired);
        Assert.True(tween.Running);
        Assert.Equal(1f, tween.t);
        tween.Run(1f);
        Assert.Equal(0.8f, tween.t);
        tween.Run(1f);
        Assert.Equal(0.6f, tween.t);
        tween.Run(1f);
        Assert.True(CompareFloat(0.4f, tween.t));
        tween.Run(1f);
        Assert.True(CompareFloat(0.2f, tween.t));
        // 0.2 − 1.5 / 5 falls below 0 and is clamped there; the tween stops and CompletedReverse
        // fires.
        tween.Run(1.5f);
        Assert.True(CompareFloat(0, tween.t));
        tween.Run(1.5f);
        Assert.True(CompareFloat(0, tween.t));
        Assert.False(tween.Running);
        Assert.True(completeReverseFired);
    }

    [UnitTest]
    public void TestStopAndResume()
    {
        tween.Play(false);
        tween.Run(0.2f);
        Assert.True(startFired);
        startFired = false;
        // Stop(false) halts without raising Completed, and the following Play starts again from 0
        // and fires Started again.
        tween.Stop(false);
        Assert.False(tween.Running);
        Assert.False(completeFired);
        tween.Play(false);
        Assert.True(CompareFloat(0f, tween.t));
        Assert.True(startFired);
        startFired = false;
        tween.Run(0.2f);
        // Stop(true) raises Completed, yet Resume still carries on from 0.2 without firing
        // Started.
        tween.Stop(true);
        Assert.True(completeFired);
        completeFired = false;
        tween.Resume();
        Assert.True(CompareFloat(0.2f, tween.t));
        Assert.True(tween.Running);
        Assert.False(startFired);
        // 0.2 + 1 passes the end, so the tween completes; a later Resume starts over from 0, and
        // one 0.2 step gives 0.2.
        tween.Run(1f);
        Assert.True(tween.Complete);
        Assert.True(completeFired);
        tween.Resume();
        tween.Run(0.2f);
        Assert.True(CompareFloat(0.2f, tween.t));
    }

    [UnitTest]
    public void TestPlayAndReverse()
    {
        tween.Play(false);
        tween.Run(0.5f);
        // Reverse(false) turns around from the current t, 0.5 − 0.3 = 0.2, and Play(false)
        // likewise carries on forward, 0.2 + 0.5 = 0.7.
        tween.Reverse(false);
        Assert.True(tween.Running);
        tween.Run(0.3f);
        Assert.True(CompareFloat(0.2f, tween.t));
        tween.Play(false);
        tween.Run(0.5f);
        Assert.True(CompareFloat(0.7f, tween.t));
        // Reverse(true) jumps to 1 before running backward, so 1 − 0.2 = 0.8.
        tween.Reverse(true);
        tween.Run(0.2f);
        Assert.True(CompareFloat(0.8f, tween.t));
    }

    [UnitTest]
    public void TestComplete()
    {
        Assert.False(tween.Complete);
        tween.Play(false);
        tween.Run(0.5f);
        Assert.False(tween.Complete);
        tween.Run(0.5f);
        Assert.True(tween.Complete);
        // Running past the end keeps Complete true.
        tween.Run(0.5f);
        Assert.True(tween.Complete);
    }

    [UnitTest]
    public void TestPauseAndResume()
    {
        tween.Play(false);
        tween.Run(0.2f);
        // Run does nothing while paused, and Play(false) after a pause carries on from 0.4 to 0.6
        // rather than restarting as it does after Stop.
        tween.Pause();
        Assert.False(tween.Running);
        Assert.Equal(0.2f, tween.t);
        tween.Run(0.2f);
        Assert.Equal(0.2f, tween.t);
        tween.Resume();
        Assert.True(tween.Running);
        tween.Run(0.2f);
        Assert.Equal(0.4f, tween.t);
        tween.Pause();
        Assert.False(tween.Running);
        tween.Play(false);
        Assert.True(tween.Running);
        tween.Run(0.2f);
        Assert.Equal(0.6f, tween.t);
    }

    [UnitTest]
    public void TestPauseReverseAndResume()
    {
        // Reverse() starts from 1, so after 0.4 seconds t is 0.6.
        tween.Reverse();
        tween.Run(0.4f);
        Assert.True(CompareFloat(0.6f, tween.t));
        tween.Pause();
        tween.Run(0.2f);
        Assert.True(CompareFloat(0.6f, tween.t));
        tween.Resume();
        tween.Run(0.2f);
        Assert.True(CompareFloat(0.4f, tween.t));
        tween.Pause();
        // Play(false) after a paused reverse carries on forward from 0.4 to 0.6.
        tween.Play(false);
        tween.Run(0.2f);
        Assert.True(CompareFloat(0.6f, tween.t));
        tween.Pause();
        // Reverse(false) keeps t at 0.6, while Reverse(true) below resets it to 1 first.
        tween.Reverse(false);
        Assert.True(CompareFloat(0.6f, tween.t));
        tween.Run(0.2f);
        Assert.True(CompareFloat(0.4f, tween.t));
        tween.Pause();
        tween.Reverse(true);
        Assert.True(CompareFloat(1f, tween.t));
        tween.Run(0.2f);
        Assert.True(CompareFloat(0.8f, tween.t));
    }
}
