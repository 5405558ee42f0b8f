using System.Collections.Generic;
using MonsterLove.Data;

/// <summary>
/// Joins several edge graphic providers on one side of a tile into one: it plays while any of them is
/// heard playing.
/// </summary>
public class RingEdgeGraphicAdapter : IEdgeGraphicProvider
{
    readonly List<IEdgeGraphicProvider> providers = new List<IEdgeGraphicProvider>(2);
    readonly TickedProperty<bool> playing = new TickedProperty<bool>(false);

    public TickedProperty<bool> Playing => playing;


    public void Add(IEdgeGraphicProvider provider)
    {
        if (provider == null || provider == this || providers.Contains(provider))
        {
            return;
        }

        providers.Add(provider);
        provider.Playing.ChangedReal += OnProviderChanged;
        Refresh();
    }

    public void Clear()
    {
        for (int i = 0; i < providers.Count; i++)
        {
            providers[i].Playing.ChangedReal -= OnProviderChanged;
        }
        providers.Clear();
        Refresh();
    }

    void OnProviderChanged(bool value)
    {
        Refresh();
    }

    void Refresh()
    {
        bool anyReal = false;
        for (int i = 0; i < providers.Count; i++)
        {
            anyReal |= providers[i].Playing.ValueReal;
        }

        // The adapter follows what is heard (ValueReal); Reset sets both of its views at once.
        if (anyReal != playing.ValueReal)
        {
            playing.Reset(anyReal);
        }
    }
}
