/*
 * Behavior-graph action node that, when started, asks the blackboard's TileOutGraphic agent to
 * recalculate its seek target and finishes in the same tick.
 */
using System;
using Unity.Behavior;
using UnityEngine;
using Action = Unity.Behavior.Action;
using Unity.Properties;
 
[Serializable, GeneratePropertyBag]
[NodeDescription(name: "RecalculateSeekTarget", 
    story: "Randomise [Agent] seek target", 
    category: "Action", 
    id: "b9210c5fc627c0c30bc0cef7b81d8fbf")]
public partial class RecalculateSeekTargetAction : Action
{
    [SerializeReference] public BlackboardVariable<TileOutGraphic> Agent;

    protected override Status OnStart()
    {
        // A missing agent fails the node instead of throwing, so the graph can branch on Failure.
        if( Agent.Value == null ) {
            LogFailure( "No TileOutGraphic assigned to agent" );
            return Status.Failure;
        }
        
        Agent.Value.RecalculateSeekTarget();
        
        return Status.Success;
    }
}
