/*
 * Times a callback with Time.time; Start records the callback, duration and start time, and the
 * owner must call Update every frame for the callback to fire.
 */
using UnityEngine;
using System;

using UnityEngine.Events;

/// <summary>
/// A simple way to do a timed callback.
/// </summary>
public class Countdown {
    float duration;
    float startTime;
    Action onComplete;

    float secTime;

    public void Start(Action onComplete, float duration) {
        this.onComplete = onComplete;
        this.duration = duration;
        this.startTime = Time.time;
        this.secTime = Time.time;
    }

    public void Update() {
        if(onComplete == null) {
            return;
        }

        // Past the duration, onComplete runs on every Update call until Kill sets it to null.
        if (Time.time - startTime > duration) {
            onComplete();
        }
    }

    public void Kill() {
        onComplete = null;
    }

    public void ResetMin(float duration) {
        // This only extends the countdown: with 2 s left, ResetMin(5) restarts it at 5 s, and with
        // 8 s left it does nothing.
        if (TimeRemaining > duration) {
            return;
        }

        this.duration = duration;
        startTime = secTime = Time.time;
        Debug.Log("Time Left: " + TimeRemaining.ToString());
    }

    public float TimeRemaining {
        get {
            return duration - (Time.time - startTime);
        }
    }
}
