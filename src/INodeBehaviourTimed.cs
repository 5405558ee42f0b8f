/// <summary>
/// A behaviour that counts down ticks before it fires (timer, cooldown, generator).
/// </summary>
public interface INodeBehaviourTimed : INodeBehaviour
{
    TicksRemaining TicksRemaining();
}
