/*
 * Each LateUpdate, places the tooltip at the actor's instance position plus baseOffset and the
 * offset given per actor. SetActor moves the ActorDestroyed subscription to the new actor. Once
 * that actor is destroyed it is dropped, and the tooltip stays at its last position.
 */
using UnityEngine;

/// <summary>
/// Keeps an in-world tooltip on the piece it points at, with an extra offset (taller pieces push
/// it up).
/// </summary>
public class TooltipActorAnchor : MonoBehaviour
{
    public Vector3 baseOffset;

    private IActor actor;
    private Vector3 offset;

    public void SetActor(IActor newActor, Vector3 extraOffset)
    {
        if (actor != null)
        {
            actor.ActorDestroyed -= OnActorDestroyed;
        }
        actor = newActor;
        offset = extraOffset;
        if (actor != null)
        {
            actor.ActorDestroyed += OnActorDestroyed;
        }
        // Places the tooltip at once, so it does not show at its old spot for a frame.
        Follow();
    }

    private void LateUpdate()
    {
        Follow();
    }

    private void Follow()
    {
        if (actor == null || actor.Instance == null || actor.Instance.Transform == null)
        {
            return;
        }
        transform.position = actor.Instance.Transform.position + baseOffset + offset;
    }

    private void OnActorDestroyed(IActor destroyed)
    {
        if (actor != null)
        {
            actor.ActorDestroyed -= OnActorDestroyed;
        }
        actor = null;
    }

    private void OnDestroy()
    {
        // Unsubscribes so the actor's event no longer calls into a destroyed anchor.
        if (actor != null)
        {
            actor.ActorDestroyed -= OnActorDestroyed;
        }
    }
}
