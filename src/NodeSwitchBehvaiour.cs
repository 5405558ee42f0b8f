/*
 * Runs a round-robin switch node: each Mark call with a pulse on any input edge marks the output
 * edge at the current index, then advances the index, wrapping to 0 after the last output.
 * StartWalk marks output 0 and advances; StopWalk resets the index and the tick counter. The
 * timeline records true on each pulse and false on stop.
 */
using UnityEngine;
using MonsterLove.Data;

public class NodeSwitchBehvaiour : INodeBehaviour, INodeBehaviourWithTarget, INodeBehaviourTimeline
{
    public event System.Action Changed;
    public event System.Action<int> TargetChanged;

    private bool doMark;

    private int currentEdge;
    private TickedTimelineAdapter timeline = new TickedTimelineAdapter(960);
    private int tickCount;

    public NodeSwitchBehvaiour(Node node)
    {
        this.Node = node;
    }

    public bool Marked
    {
        get;
        set;
    }

    public Node Node
    {
        get;
        set;
    }

    public void Reset(GraphData data)
    {
        timeline.Reset();
    }

    public bool StartWalk(GraphData data)
    {
        if (this.Node.EdgesOutput.Count > 0)
        {
            this.Node.EdgesOutput[0].Marked = true; // Hack: Fix giving variations
        }
        // With three outputs and the index at 0, this leaves the index at 1. The next pulses then
        // mark edges 1 and 2, and the index wraps back to 0.
        currentEdge = IncrementEdge(currentEdge);
        Changed.Dispatch();
        TargetChanged.Dispatch(tickCount);
        Marked = true;
        return Marked;
    }

    public bool Mark(GraphData data)
    {
        tickCount += data.deltaTicks;
        doMark = false;
        // Only the first input whose CheckPulse returns true counts, so at most one output is
        // marked per call.
        for (int edgeInputIndex = 0; edgeInputIndex < this.Node.EdgesInput.Count; edgeInputIndex++)
        {
            doMark = this.Node.EdgesInput[edgeInputIndex].CheckPulse(this.Node, false);
            if (doMark)
                break;
        }

        Marked = false;
        if (doMark)
        {
            // The index still advances even if the output list has shrunk below it.
            if(this.Node.EdgesOutput.Count > currentEdge)
                this.Node.EdgesOutput[currentEdge].Marked = true;
            
            currentEdge = IncrementEdge(currentEdge);
            Changed.Dispatch();
            TargetChanged.Dispatch(tickCount);
            Marked = true;
            timeline.SetValue(true, data.tick);
            
            return true;
        }
        return false;
    }

    private int IncrementEdge(int current)
    {
        current++;
        // With no outputs, this always returns 0.
        if (current >= this.Node.EdgesOutput.Count)
            current = 0;
        return current;
    }

    public void StopWalk(GraphData data)
    {
        currentEdge = 0;
        TargetChanged.Dispatch(tickCount);
        tickCount = 0;
        timeline.SetValue(false, data.tick);
        Changed.Dispatch();
    }

    public void UpdateTick(Tick tick)
    {
        timeline.Update(tick);
    }

    public IActor TargetActor
    {
        get
        {
            // Returns the actor of the edge the next pulse will mark, not the one just marked.
            if(currentEdge >= 0 && currentEdge < this.Node.EdgesOutput.Count)
                return this.Node.EdgesOutput[currentEdge].HubB.Actor;
            return null;
        }
        set { }
    }

    public MonsterLove.Data.TickedTimelineAdapter Timeline
    {
        get
        {
            return timeline;
        }
    }
}
