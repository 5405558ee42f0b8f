using System;

/// <summary>
/// Owns a hub of the graph (a node, a tile or a message bus) and tells the hub when it goes away.
/// </summary>
public interface IHubOwner
{
    Hub Hub { get; }
    Kind Kind { get; }
    event Action<IHubOwner> HubOwnerDestroyed;
}
