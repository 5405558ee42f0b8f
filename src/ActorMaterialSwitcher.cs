using UnityEngine;

/// <summary>
/// Swaps an actor's renderers between their default material and a meta material (for a blank tile
/// that only carries instant links).
/// </summary>
public class ActorMaterialSwitcher : MonoBehaviour
{
    public Renderer[] targets;
    public Material materialDefault;
    public Material materialMeta;

    bool overrideMeta;


    void Awake()
    {
        if (targets == null || targets.Length == 0)
        {
            var found = GetComponentInChildren<Renderer>();
            targets = found != null ? new[] { found } : new Renderer[0];
        }

        // Without an authored default, the renderer's own material is the one to go back to.
        if (materialDefault == null && targets.Length > 0 && targets[0] != null)
        {
            materialDefault = targets[0].sharedMaterial;
        }
    }

    public void SetOverrideMeta(bool isMeta)
    {
        overrideMeta = isMeta;

        Material material = isMeta ? materialMeta : materialDefault;
        if (material == null)
        {
            return;
        }

        for (int i = 0; i < targets.Length; i++)
        {
            if (targets[i] != null)
            {
                targets[i].sharedMaterial = material;
            }
        }
    }
}
