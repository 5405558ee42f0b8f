using UnityEngine;

/// <summary>
/// Sits under a pooled in-world tooltip. Once the tooltip is closed (tooltipEnabled turns false) or
/// the piece it points at is destroyed, the tooltip goes back to the pool.
/// </summary>
public class TooltipRecycler : MonoBehaviour
{
    private IActor actor;
    private TooltipPModel model;

    public IActor Actor
    {
        set
        {
            Unhook();
            actor = value;
            model = GetComponentInParent<TooltipPModel>();
            if (model == null)
            {
                model = transform.root.GetComponentInChildren<TooltipPModel>(true);
            }
            if (actor != null)
            {
                actor.ActorDestroyed += OnActorDestroyed;
            }
            if (model != null)
            {
                // Changed, not Bind: a pooled tooltip still holds the false of its last use.
                model.tooltipEnabled.Changed += OnTooltipEnabledChanged;
            }
        }
    }

    private void OnDestroy()
    {
        Unhook();
    }

    private void Unhook()
    {
        if (actor != null)
        {
            actor.ActorDestroyed -= OnActorDestroyed;
            actor = null;
        }
        if (model != null)
        {
            model.tooltipEnabled.Changed -= OnTooltipEnabledChanged;
        }
    }

    private void OnActorDestroyed(IActor destroyed)
    {
        if (model != null)
        {
            model.SetVisible(false);
            // Lets the owner drop it from its list, and recycles it here.
            model.SetTooltipEnabled(false);
        }
        else
        {
            Unhook();
        }
    }

    private void OnTooltipEnabledChanged(bool isEnabled)
    {
        if (isEnabled)
        {
            return;
        }
        var tooltip = model;
        Unhook();
        model = null;
        PoolManager.ReleaseObject(tooltip.gameObject);
    }
}
