/// <summary>
/// A dependency edge left out of the depth order to break a cycle: its source marks after its target
/// instead of before. branchLength is the length of the cycle the edge closes; priority orders candidates
/// (the source hub's index).
/// </summary>
public class DelayedEdge
{
    public Edge edge;
    public int branchLength;
    public int priority;
    public bool isDelayed;

    public DelayedEdge(Edge edge, int branchLength, int priority)
    {
        this.edge = edge;
        this.branchLength = branchLength;
        this.priority = priority;
    }
}
