/// <summary>
/// The time span the gallery's trending list covers.
/// </summary>
public enum GalleryDateOptions
{
    Day,
    Week,
    Month,
    Year,
    AllTime
}
