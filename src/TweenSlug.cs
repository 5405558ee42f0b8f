/*
 * Moves a progress value t between 0 and 1 over duration seconds inside a coroutine, passing it to
 * onUpdate every frame. The caller must start Run with StartCoroutine. Setting Reverse makes t run
 * from 1 down to 0 and swaps which of onStart and onComplete fires first.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A scripted alternative to Unity's animation curve system
/// </summary>
[Serializable]
public class TweenSlug 
{
    /// <summary>
    /// Duration of the tween in seconds
    /// </summary>
    public float duration = 1;

    // Update Counter on Interval
    public float t;
    public float delay;

    public Action onStart;
    public Action<float> onUpdate;
    public Action onComplete;

    bool running;
    bool terminate;
    bool reverse;

    /// <summary>
    /// Start Tween Slug
    /// </summary>
    public IEnumerator Run()
    {
        running = true;

        if (reverse)
            onComplete?.Invoke();
        else
            onStart?.Invoke();

        if (delay > 0)
            yield return new WaitForSeconds(delay);

        while (reverse ? t >= 0 : t <= 1)
        {
            if (terminate)
            {
                End(); // stops repeating
                yield break;
            }

            // With duration 2 at 60 frames per second, step is about 0.0083, so the tween takes
            // about 120 frames. Because the check comes before the increment, the last value
            // passed to onUpdate can go slightly past 1, or below 0 when reversed.
            float step = Time.deltaTime / duration;
            t += reverse ? -step : step;

            onUpdate?.Invoke(t);

            yield return null;
        }

        End(); // stops repeating

        if (reverse)
            onStart?.Invoke();
        else
            onComplete?.Invoke();
    }
    private void End()
    {
        running = false;
        terminate = false;
        // Puts t back at its starting end, so the next Run begins from scratch.
        t = reverse ? 1 : 0;
    }

    public bool Running => running;
    public bool Complete => reverse ? t <= 0 : t >= 1;

    public bool Reverse
    {
        get => reverse;
        set
        {
            reverse = value;
            // While the tween is running, t is kept as it is, so changing Reverse turns the tween
            // around at its current point.
            if (!running)
                t = reverse ? 1 : 0;
        }
    }

    public bool Initialized => onUpdate != null || onStart != null || onComplete != null;
    public bool Used => Initialized;

    public void Kill(bool fireComplete = false)
    {
        // This only sets a flag, which the loop reads on its next frame; a kill during the delay
        // takes effect only after the delay ends.
        terminate = true;
        if (fireComplete)
            onComplete?.Invoke();
    }
}
