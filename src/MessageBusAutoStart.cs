using System;
/// <summary>
/// A message bus that reports every message while auto start is enabled.
/// </summary>
public class MessageBusAutoStart : IMessageBus<string>, IHubOwner
{
    private bool autoEnabled;

    public event Action<IHubOwner> HubOwnerDestroyed;
    /// <summary>
    /// The messages at the hub.
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool HasMessage(string key)
    {
        // Any key reports present while auto start is enabled, even though Count stays zero.
        return autoEnabled; // any key is present while auto start is enabled.
    }

    /// <summary>
    /// Add message to the hub.
    /// </summary>
    public void AddMessage(string id, int tick)
    {
    }

    public bool HasQueuedMessage(string key, out int tick)
    {
        tick = 0;
        return false;
    }
    /// <summary>
    /// Advance the hub to the next walk step.
    /// </summary>
    public bool Advance(int tick, int graduationWindow)
    {
        return false;
    }

    /// <summary>
    /// Clear the hub.
    /// </summary>
    public void Clear()
    {
        // Clearing disables auto start, so it must be set again after each clear.
        autoEnabled = false;
    }

    /// <summary>
    /// Idle/Event message.
    /// </summary>
    /// <param name="autoEnabled"></param>
    public void SetAuto(bool autoEnabled)
    {
        this.autoEnabled = autoEnabled;
    }
    
    public int Count => 0;    

    private Kind kind = BusTypes.Message;
    public Kind Kind

    {
        get => kind;
        set => kind = value;
    }
    public Hub Hub => null;
}
