/*
 * Keeps the sibling AnchorToNode attached to whichever actor the parent node's target behaviour
 * points at, and updates it each time that behaviour signals a change. Setting ParentNode first
 * drops the old subscriptions. Clearing the parent, or the parent being destroyed, detaches the
 * anchor.
 */
using UnityEngine;

[RequireComponent(typeof(AnchorToNode))]
public class AnchorToDependantNode : MonoBehaviour
{
    private AnchorToNode anchor;
    private Node parentNode;
    private INodeBehaviourWithTarget behaviour;

    void Awake() {
        anchor = GetComponent<AnchorToNode>();
    }

    public Node ParentNode {
        get => parentNode;
        // Unsubscribing before reassigning means that switching parents never leaves handlers on
        // the old node or its behaviour.
        set {
            if(parentNode != null) {
                parentNode.NodeDestroyed -= ParentNodeOnDestroyed;
                parentNode = null;
            }

            if (behaviour != null) {
                behaviour.Changed -= BehaviourOnChanged;
                behaviour = null;
            }

            parentNode = value;

            if(parentNode != null) {
                parentNode.NodeDestroyed += ParentNodeOnDestroyed;
                if (parentNode.HasBehaviourWithTarget) {
                    behaviour = parentNode.behaviourWithTarget;
                    behaviour.Changed += BehaviourOnChanged;
                    // Called once straight away so the anchor follows the current target without
                    // waiting for the first change.
                    BehaviourOnChanged();
                }
            }
            else {
                anchor.Node = null;
            }
        }
    }

    private void ParentNodeOnDestroyed(Node node) {
        ParentNode = null;
    }

    private void BehaviourOnChanged() {
        anchor.Node = behaviour.TargetActor.GetActorAs<Node>();
    }
}
