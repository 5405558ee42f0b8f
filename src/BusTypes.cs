/// <summary>
/// The species of a message bus Kind: the sync (message) bus or a kill bus.
/// </summary>
public enum BusTypes
{
    Message,
    Kill
}
