/// <summary>
/// Carries one tick into the walk; Create copies the tick's deltaTicks into its own field, and
/// WalkGraph sets isStart later.
/// </summary>
public struct GraphData {
    public Tick tick;
    public int deltaTicks;
    public bool isStart;
    public bool isLive;

    public static GraphData Create(Tick t, bool isLive) {
        return new GraphData { tick = t, deltaTicks = t.deltaTicks, isLive = isLive };
    }
}
