/*
 * Animates the two hoods of an AND gate node. Each hood is bound to one input timeline of the
 * node's behaviour when the graphic is attached and unbound when it is removed.
 */
using DG.Tweening;
using UnityEngine;

public class NodeAndGraphic : MonoBehaviour, IActorGraphic
{
    public Transform hood1;
    public Transform hood2;
    public NodeAndParams config;
    private NodeAndBehaviour behaviour;
    /// <summary>
    /// Binds only when the hub's behaviour is an AND gate behaviour; OnRemove mirrors this check.
    /// </summary>
    public void OnAttach(IActor actor)
    {
        var behaviour = actor.Hub.Behaviour as NodeAndBehaviour;
        if (behaviour != null)
        {
            behaviour.hasFirstInput.valPerc.BindReal(OnFirstInputChanged);
            behaviour.hasSecondInput.valPerc.BindReal(OnSecondInputChanged);
        }
    }

    public void OnRemove(IActor actor)
    {
        var behaviour = actor.Hub.Behaviour as NodeAndBehaviour;
        if (behaviour != null)
        {
            behaviour.hasFirstInput.valPerc.UnbindReal(OnFirstInputChanged);
            behaviour.hasSecondInput.valPerc.UnbindReal(OnSecondInputChanged);
        }
    }

    public void OnClicked()
    {
    }

    private void OnFirstInputChanged(float t)
    {
        // The eased progress is scaled to degrees, so an eased value of 1 gives 100 degrees. The
        // second hood turns by the same angle in the opposite direction.
        var angle = this.config.openEase.Evaluate(t) * 100f;
        hood1.rotation = Quaternion.Euler(0, 45, angle);
    }

    private void OnSecondInputChanged(float t)
    {
        var angle = this.config.openEase.Evaluate(t) * 100f;
        hood2.rotation = Quaternion.Euler(0, 45, -angle);
    }

}
