using UnityEngine;

/// <summary>
/// A string-keyed message bus that can carry a mask filtering keys per tile behaviour.
/// </summary>
public class MessageBusSync : MessageBus<string>
{
    public MessageBusMask<string, TileSyncBehaviour> Mask { get; set; }
    public MessageBusSync() : base()
    {
    }
}
