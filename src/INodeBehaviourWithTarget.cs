using System;

/// <summary>
/// A behaviour that points at one other actor (the switch's next output, the program's target node).
/// Changed fires when the target moves.
/// </summary>
public interface INodeBehaviourWithTarget
{
    IActor TargetActor { get; set; }
    event Action Changed;
}
