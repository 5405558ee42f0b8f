/*
 * Shrinks and grows two hole transforms over coroutines, keeping each hole on the transform it
 * follows every frame. Focus and FocusDragView hide the second hole, then shrink the main hole
 * from fullScreenScale to focusScale over focusDuration and raise Focused. FocusSatellite grows
 * the second hole from zero to focusScale and raises nothing. FadeOut stops the second hole's
 * animation, then grows the main hole from its current scale back to fullScreenScale, carries a
 * visible second hole along, and raises Faded. Restart keeps one coroutine per hole, so a new call
 * cuts off the old one, and an interrupted animation raises no event.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A screen-covering mask with holes over the pieces the tutorial points at. Focus closes the main
/// hole from full screen onto its target and raises Focused; FocusSatellite opens the second hole
/// on its target; FadeOut opens both back up to full screen and raises Faded.
/// </summary>
public class PunchoutMask : MonoBehaviour
{
    public Transform punchout;
    public Transform satellite;
    public float fullScreenScale = 40f;
    public float focusScale = 1.5f;
    public float focusDuration = 0.75f;
    public float satelliteDuration = 0.4f;
    public float fadeDuration = 0.5f;
    /// <summary>
    /// Added to the position of the main target only, when Place moves a hole onto it.
    /// </summary>
    public Vector3 dragViewOffset = new Vector3(0f, 0f, -1.5f);
    public AnimationCurve ease = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    public event Action Focused;
    public event Action Faded;

    private Transform target;
    private Transform satelliteTarget;
    private Vector3 targetOffset;
    private Coroutine mainRoutine;
    private Coroutine satelliteRoutine;

    public void SetTarget(Transform newTarget)
    {
        target = newTarget;
        // Clears any offset left over from FocusDragView, so a plain target is framed exactly on
        // its position.
        targetOffset = Vector3.zero;
    }

    public void SetSatelliteTarget(Transform newTarget)
    {
        satelliteTarget = newTarget;
    }

    public void Focus()
    {
        if (satellite != null)
        {
            // A zero scale keeps the second hole hidden through a later fade, because Fade moves
            // only a second hole whose scale is above zero.
            satellite.localScale = Vector3.zero;
        }
        // The lambda reads target each frame, so a SetTarget during the animation moves the hole
        // to the new target.
        Restart(ref mainRoutine, ScaleHole(punchout, () => target, fullScreenScale, focusScale, focusDuration, Focused));
    }

    /// <summary>
    /// Frames the area just below the lowest node, where the player drags to.
    /// </summary>
    public void FocusDragView(Transform bottomMostNode)
    {
        target = bottomMostNode;
        targetOffset = dragViewOffset;
        if (satellite != null)
        {
            satellite.localScale = Vector3.zero;
        }
        Restart(ref mainRoutine, ScaleHole(punchout, () => target, fullScreenScale, focusScale, focusDuration, Focused));
    }

    public void FocusSatellite()
    {
        Restart(ref satelliteRoutine, ScaleHole(satellite, () => satelliteTarget, 0f, focusScale, satelliteDuration, null));
    }

    public void FadeOut()
    {
        if (satelliteRoutine != null)
        {
            StopCoroutine(satelliteRoutine);
            satelliteRoutine = null;
        }
        // Starting from the current scale lets a fade that cuts off a focus continue smoothly.
        // Without a hole, focusScale is used.
        float from = punchout != null ? punchout.localScale.x : focusScale;
        Restart(ref mainRoutine, Fade(from));
    }

    private void Restart(ref Coroutine routine, IEnumerator body)
    {
        if (routine != null)
        {
            StopCoroutine(routine);
        }
        routine = StartCoroutine(body);
    }

    private IEnumerator ScaleHole(Transform hole, Func<Transform> follow, float from, float to, float duration, Action done)
    {
        float t = 0f;
        while (true)
        {
            // Example: duration 0.75 and t 0.375 give k 0.5; the default curve maps that to 0.5,
            // so the scale is 40 + (1.5 - 40) * 0.5 = 20.75. A zero duration jumps to the end on
            // the first pass.
            float k = duration > 0f ? Mathf.Clamp01(t / duration) : 1f;
            Place(hole, follow(), Mathf.LerpUnclamped(from, to, ease.Evaluate(k)));
            if (k >= 1f)
            {
                break;
            }
            // The first pose is placed at t 0 before yielding, and time is added only after each
            // frame.
            yield return null;
            t += Time.deltaTime;
        }
        done?.Invoke();
    }

    private IEnumerator Fade(float from)
    {
        float t = 0f;
        while (true)
        {
            float k = fadeDuration > 0f ? Mathf.Clamp01(t / fadeDuration) : 1f;
            float scale = Mathf.LerpUnclamped(from, fullScreenScale, ease.Evaluate(k));
            Place(punchout, target, scale);
            if (satellite != null && satellite.localScale.x > 0f)
            {
                Place(satellite, satelliteTarget, scale);
            }
            if (k >= 1f)
            {
                break;
            }
            yield return null;
            t += Time.deltaTime;
        }
        // Cleared before Faded is raised, so a handler that starts a new focus finds no routine to
        // stop.
        mainRoutine = null;
        Faded?.Invoke();
    }

    private void Place(Transform hole, Transform on, float scale)
    {
        if (hole == null)
        {
            return;
        }
        if (on != null)
        {
            // A null target leaves the hole where it is but still scales it.
            hole.position = on.position + (on == target ? targetOffset : Vector3.zero);
        }
        hole.localScale = Vector3.one * scale;
    }
}
