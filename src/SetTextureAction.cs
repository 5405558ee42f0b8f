/*
 * Behavior-graph action that swaps the detail albedo texture on a skinned mesh renderer's material
 * and succeeds at once.
 */
using System;
using Unity.Behavior;
using UnityEngine;
using Action = Unity.Behavior.Action;
using Unity.Properties;

[Serializable, GeneratePropertyBag]
[NodeDescription(name: "SetTexture", 
    story: "[Renderer] detail set to [texture]", 
    category: "Action/Cadence", 
    id: "edd6ef67411b9eec8bbd8ec802e3aba7")]
public partial class SetTextureAction : Action
{
    [SerializeReference] public BlackboardVariable<SkinnedMeshRenderer> Renderer;
    [SerializeReference] public BlackboardVariable<Texture2D> Texture;

    protected override Status OnStart()
    {
        
        if( Renderer.Value == null ) {
            LogFailure( "No skinned mesh renderer assigned" );
            return Status.Failure;
        }
        
        // Reading .material gives this renderer its own material instance in Unity, so the change
        // does not spread to other renderers sharing the material asset.
        Renderer.Value.material.SetTexture( "_DetailAlbedoMap", Texture.Value );
        
        return Status.Success;
    }
}
