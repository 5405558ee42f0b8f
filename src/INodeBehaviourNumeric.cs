using MonsterLove.Data;

/// <summary>
/// A behaviour with a number the player sets (count, cooldown and timer beats, sequence length):
/// StartCount is the set value, Count the live one during a walk.
/// </summary>
public interface INodeBehaviourNumeric
{
    TickedProperty<int> Count { get; }
    PropertyStore<int> StartCount { get; }
    void SetCount(int count);
}
