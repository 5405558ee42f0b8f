/// <summary>
/// Why an online service call (workshop upload, query, download) failed.
/// </summary>
public enum ServiceExceptionError
{
    Unknown,
    ConnectionError,
    CurrentOperationInProgress,
    FileIOError,
    SteamNeedsToAcceptTerms,
    SteamNotAvailable,
    SteamNotLoggedIn,
    Timeout,
    UserIsBanned
}
