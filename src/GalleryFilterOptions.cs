/// <summary>
/// Which workshop items the gallery lists.
/// </summary>
public enum GalleryFilterOptions
{
    All,
    User,
    Subscribed,
    Favourites,
    New,
    Friends,
    Following
}
