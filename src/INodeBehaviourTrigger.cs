using MonsterLove.Data;

/// <summary>
/// A behaviour started by a trigger letter, which may be shielded against the player's key.
/// </summary>
public interface INodeBehaviourTrigger
{
    PropertyStore<string> TriggerID { get; }
    bool CanBeShielded { get; }
    PropertyStore<bool> Shielded { get; }
}
