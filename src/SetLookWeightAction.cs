/*
 * Behavior-graph action that sets one indexed look weight on the agent's TileOutGraphic to the
 * Float value, then polls each tick until the agent stops updating that index.
 */
using System;
using Unity.Behavior;
using UnityEngine;
using Action = Unity.Behavior.Action;
using Unity.Properties;

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "SetLookWeight",
                 story: "[Agent] set [index] weight to [float]",
                 category: "Action/Cadence",
                 id: "40e947da7ce4a5b2d2f21f4884ec4297")]
public partial class SetLookWeightAction : Action
{
    [SerializeReference] public BlackboardVariable<TileOutGraphic> Agent;
    [SerializeReference] public BlackboardVariable<int> Index;
    [SerializeReference] public BlackboardVariable<float> Float;
    
    protected override Status OnStart() {
        if( Agent.Value == null ) {
            LogFailure( "No Agent with TileOutGraphic assigned." );
            return Status.Failure;
        }
        
        // Index is passed through without any range check here.
        Agent.Value.SetLookWeight( Index.Value, Float.Value );        
        return Status.Running;
    }
 
    protected override Status OnUpdate() {
        
        // Index is read again on every tick, so the wait follows whichever slot the blackboard
        // names at that moment.
        if( Agent.Value.IsLookWeightUpdating( Index.Value ) ) {
            return Status.Running;
        }        
        
        return Status.Success;
    }
 
    protected override void OnEnd() { }
}
