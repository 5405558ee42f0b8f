using UnityEngine;
using MonsterLove.Data;

/// <summary>
/// A ring or line piece on one side of a tile that shows whether the edge (or edges) on that side are
/// playing, as heard: running material while playing, static material otherwise. It follows the side's
/// provider store, whose edge changes as links are drawn and removed.
/// </summary>
public class RingGraphicEdge : MonoBehaviour
{
    public Renderer target;
    public Material materialStatic;
    public Material materialRunning;

    PropertyStore<IEdgeGraphicProvider> store;
    IEdgeGraphicProvider provider;
    bool isPlaying;

    public bool IsPlaying => isPlaying;

    void Awake()
    {
        if (target == null)
        {
            target = GetComponentInChildren<Renderer>();
        }
    }

    public void OnAttach(PropertyStore<IEdgeGraphicProvider> store)
    {
        if (this.store != null)
        {
            OnRemove(this.store);
        }

        this.store = store;
        store.Bind(OnProviderChanged);
    }

    public void OnRemove(PropertyStore<IEdgeGraphicProvider> store)
    {
        if (store != null)
        {
            store.Unbind(OnProviderChanged);
        }
        OnProviderChanged(null);
        this.store = null;
    }

    void OnProviderChanged(IEdgeGraphicProvider newProvider)
    {
        if (provider != null)
        {
            provider.Playing.UnbindReal(OnPlayingChanged);
        }

        provider = newProvider;

        if (provider != null)
        {
            provider.Playing.BindReal(OnPlayingChanged);
        }
        else
        {
            OnPlayingChanged(false);
        }
    }

    void OnPlayingChanged(bool playing)
    {
        isPlaying = playing;

        Material material = playing ? materialRunning : materialStatic;
        if (target != null && material != null)
        {
            target.sharedMaterial = material;
        }
    }
}
