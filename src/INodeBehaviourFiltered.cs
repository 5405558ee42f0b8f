/// <summary>
/// A behaviour that listens to a message bus for one key only (the sync, send and trigger tiles' letter).
/// </summary>
public interface INodeBehaviourFiltered<T>
{
    T Key { get; }
}
