/*
 * Clears a TrailRenderer's existing trail without changing its configured lifetime.
 */
using UnityEngine;
using System.Collections;

public static class TrailRendererExtension
{
    public static void Reset(this TrailRenderer trail, MonoBehaviour instance)
    {
        // The coroutine runs on the given behaviour, so disabling that behaviour mid-reset stops
        // the restore.
        instance.StartCoroutine(ResetTrail(trail));
    }

    static IEnumerator ResetTrail(TrailRenderer trail)
    {
        var trailTime = trail.time;
        // A zero time drops the existing points; the old time is restored one frame later.
        trail.time = 0;
        yield return 0;
        trail.time = trailTime;
    }
}
