/// <summary>
/// The rule of a hub in the graph walk: reset, start, mark (decide which output edges fire this step),
/// stop, and follow the metronome ticks.
/// </summary>
public interface INodeBehaviour
{
    bool Marked { get; set; }
    Node Node { get; set; }

    void Reset(GraphData data);
    bool StartWalk(GraphData data);
    bool Mark(GraphData data);
    void StopWalk(GraphData data);
    void UpdateTick(Tick tick);
}
