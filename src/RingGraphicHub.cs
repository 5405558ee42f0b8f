/*
 * Swaps a renderer's shared material between the ring's running and static materials, following
 * whether the hub is heard playing. OnAttach binds to the ring's hub property, and each hub change
 * moves the playing subscription from the old hub to the new one. A null hub counts as not
 * playing.
 */
using UnityEngine;
using MonsterLove.Data;

/// <summary>
/// A ring piece that shows whether its tile's hub is playing: the ring's running material while the hub
/// plays (as heard), its static material otherwise.
/// </summary>
public class RingGraphicHub : MonoBehaviour
{
    public Renderer target;

    RingInstance ring;
    Hub hub;
    bool isPlaying;

    public bool IsPlaying => isPlaying;

    void Awake()
    {
        if (target == null)
        {
            target = GetComponentInChildren<Renderer>();
        }
    }

    public void OnAttach(RingInstance ring)
    {
        if (this.ring != null)
        {
            // Detaches from the previous ring first, so the handler is never bound to two rings.
            OnRemove(this.ring);
        }

        this.ring = ring;
        ring.hubProp.Bind(OnHubChanged);
    }

    public void OnRemove(RingInstance ring)
    {
        if (ring != null)
        {
            ring.hubProp.Unbind(OnHubChanged);
        }
        // Runs before ring is cleared, so the static material can still be read from the ring.
        OnHubChanged(null);
        this.ring = null;
    }

    void OnHubChanged(Hub newHub)
    {
        if (hub != null)
        {
            hub.playing.UnbindReal(OnPlayingChanged);
        }

        hub = newHub;

        if (hub != null)
        {
            hub.playing.BindReal(OnPlayingChanged);
        }
        else
        {
            OnPlayingChanged(false);
        }
    }

    void OnPlayingChanged(bool playing)
    {
        isPlaying = playing;

        // isPlaying is recorded even when there is no renderer or ring to update.
        if (target == null || ring == null)
        {
            return;
        }

        Material material = playing ? ring.materialRunning : ring.materialStatic;
        if (material != null)
        {
            target.sharedMaterial = material;
        }
    }
}
