/// <summary>
/// An item that a list view shows by its label.
/// </summary>
public interface IListItemData
{
    string Label { get; set; }
}
