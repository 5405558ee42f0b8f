/*
 * Declares a behavior-graph event channel that carries a GameObject, and an action node that makes
 * the blackboard's Cat graphic swish its tail. The action ends in OnStart itself: Failure when Cat
 * holds no value, otherwise Success after one SwishTail call.
 */
using System;
using Unity.Behavior;
using UnityEngine;
using Unity.Properties;
using Action = Unity.Behavior.Action;

#region Event Channel

[Serializable, GeneratePropertyBag]
[EventChannelDescription(name: "CatBlink", message: "[Agent] do blink", category: "Events", id: "2f1404fb6dd6b0a6ce6fd78bc376e367")]
public sealed partial class CatBlink : EventChannel<GameObject> { }

#endregion

#region Action

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "CatSwishTailAction", story: "Swish [Cat] Tail", category: "Action", id: "2b7be06b0429e44825a45fec6dd0bfe0")]
public partial class CatSwishTailAction : Action
{
    [SerializeReference] public BlackboardVariable<TileOutGraphic> Cat;

    protected override Status OnStart()
    {
        if (Cat.Value == null)
        {
            LogFailure($"TileGraphicOut not assigned to Cat");
            return Status.Failure;
        }
        Cat.Value.SwishTail();
        return Status.Success;
    }
   
}
#endregion
