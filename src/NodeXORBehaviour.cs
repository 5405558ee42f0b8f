using UnityEngine;
using MonsterLove.Data;

/// <summary>
/// Acts as an exclusive-or node. Mark counts the input edges that carry a pulse for this node and
/// records that count in edgeCount. It also switches animTimeline on for any pulse and off for
/// none. The node fires only when exactly one input pulses, marking outputs that have no reverse
/// pulse towards this node. Two or more pulses soft-reset the main timeline instead. UpdateTick
/// advances all three ticked values.
/// </summary>
class NodeXORBehaviour : INodeBehaviour, INodeBehaviourTimeline
{
    TickedTimelineAdapter timeline = new TickedTimelineAdapter(960);
    /// <summary>
    /// Public so the graphic can bind to it. It is on whenever Mark saw at least one pulsing input.
    /// </summary>
    public TickedTimelineAdapter animTimeline = new TickedTimelineAdapter(960);

    /// <summary>
    /// Number of inputs pulsing at the last Mark. The graphic uses it to index its clips.
    /// </summary>
    public TickedProperty<int> edgeCount = new TickedProperty<int>(0);

    public bool Marked { get; set; }

    public Node Node { get; set; }

    public NodeXORBehaviour(Node node)
    {
        this.Node = node;
    }

    public void Reset(GraphData data)
    {
        timeline.Reset();
        animTimeline.Reset();
        edgeCount.Reset(0);
    }


    public bool StartWalk(GraphData data)
    {
        for (int i = 0; i < Node.EdgesOutput.Count; i++)
        {
            Node.EdgesOutput[i].Marked = true;
        }
        Marked = true;
        return Marked;
    }

    public bool Mark(GraphData data)
    {
        int total = 0;
        for (int i = 0; i < Node.EdgesInput.Count; i++)
        {
            if (Node.EdgesInput[i].CheckPulse(this.Node))
            {
                total++;
            }
        }

        if(Main.DebugGraph)
            UnityEngine.Debug.LogFormat("{0}_XOR Mark count {3} delta {1} {2} ", data.tick.tickTime, data.deltaTicks, Node.instance.name, total);

        Marked = false;

        if(total > 0)
        {
            edgeCount.SetValue(total, data.tick);
            animTimeline.SetValue(true, data.tick);

            // Trace: with total 2, edgeCount becomes 2 and the animation starts. The timeline is
            // soft-reset, and the check below returns false without marking outputs.
            if (total > 1)
            {
                timeline.SoftReset(data.tick);
            }
        }
        else
        {
            animTimeline.SetValue(false, data.tick);
        }

        // Only exactly one pulsing input fires. Zero pulses and two or more both return false.
        if( total != 1)
            return false;

        for(int i = 0; i < Node.EdgesOutput.Count; i++)
        {
            if(!Node.EdgesOutput[i].Reverse.CheckPulse(this.Node))
            {
                Node.EdgesOutput[i].Marked = true;
            }
        }

        Marked = true;
        timeline.SetValue(true, data.tick);
        
        return true;
    }

    public void StopWalk(GraphData data)
    {
        timeline.SetValue(false, data.tick);
        animTimeline.SetValue(false, data.tick);
        edgeCount.SetValue(0, data.tick);
    }

    public void UpdateTick(Tick tick)
    {
        timeline.Update(tick);
        edgeCount.Update(tick);
        animTimeline.Update(tick);
    }

    public TickedTimelineAdapter Timeline => timeline;

    
}
