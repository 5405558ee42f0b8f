using System;
using System.Collections.Generic;

/// <summary>
/// The data behind a list view: its items, the selected one, whether items may be transferred, and
/// events for a changed list and a changed selection.
/// </summary>
public interface IListDataProvider<T>
{
    IList<T> Items { get; }
    T SelectedItem { get; }
    bool TransferEnabled { get; }

    event Action Changed;
    event Action SelectionChanged;
}
