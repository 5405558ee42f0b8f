/// <summary>
/// A bus of messages keyed by T for the graph walk: messages are queued for a tick, released by Advance
/// and then present for one walk step.
/// </summary>
public interface IMessageBus<T>
{
    bool HasMessage(T key);
    bool HasQueuedMessage(T key, out int tick);
    void AddMessage(T key, int tick);
    bool Advance(int tick, int graduationWindow);
    void Clear();
    int Count { get; }
}
