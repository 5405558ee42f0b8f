/*
 * Behavior-graph action that picks a random head tilt between Min and Max on start, then stays
 * Running until the agent reports that its tilt has finished.
 */
using System;
using Unity.Behavior;
using UnityEngine;
using Action = Unity.Behavior.Action;
using Unity.Properties;

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "SetHeadTilt",
                 story: "Set [Agent] headtilt between [min] - [max] degs",
                 category: "Action/Cadence",
                 id: "0a3e77edb684c947424b088362333b28")]
public partial class SetHeadTiltAction : Action
{
    [SerializeReference] public BlackboardVariable<TileOutGraphic> Agent;
    [SerializeReference] public BlackboardVariable<float> Min;
    [SerializeReference] public BlackboardVariable<float> Max;
    
    protected override Status OnStart() {
        if( Agent.Value == null ) {
            LogFailure( "No Agent with TileOutGraphic assigned." );
            return Status.Failure;
        }
        
        // Both float bounds are inclusive, so Min 10 and Max 10 always gives exactly 10 degrees.
        float deg = UnityEngine.Random.Range( Min.Value, Max.Value );
        Agent.Value.SetHeadTilt( deg );
        // Returning Running hands control to OnUpdate, which polls HeadTiltIsRunning each tick
        // until it turns false.
        return Status.Running;
    }
 
    protected override Status OnUpdate() {
        
        if( Agent.Value.HeadTiltIsRunning() ) {
            return Status.Running;
        }        
        
        return Status.Success;
    }
 
    protected override void OnEnd() { }
}
