/// <summary>
/// Where a level or user file is read from or written to.
/// </summary>
public enum SerializeLocations
{
    ResourcesDir,
    UsersDir,
    StreamingAssets,
    Steam
}
