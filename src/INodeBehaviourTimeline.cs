using MonsterLove.Data;

/// <summary>
/// A behaviour whose firing runs along a timeline that graphics can follow.
/// </summary>
public interface INodeBehaviourTimeline
{
    TickedTimelineAdapter Timeline { get; }
}
