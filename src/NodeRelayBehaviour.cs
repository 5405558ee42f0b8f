/*
 * Relays an input pulse to its outputs. Mark fires when any input edge carries a pulse for this
 * node. It then marks each output edge except those whose reverse edge already carries a pulse
 * towards this node, so the node does not send a pulse back onto an edge that is still bringing
 * one in. StartWalk marks all outputs and starts the timeline. StopWalk ends the timeline, and
 * UpdateTick advances it.
 */
using UnityEngine;
using MonsterLove.Data;

public class NodeRelayBehaviour : INodeBehaviour, INodeBehaviourTimeline
{
    public bool Marked { get; set; }

    public Node Node { get; set; }
    
    /// <summary>
    /// Scratch result of the input scan. Mark overwrites it on each call before reading it.
    /// </summary>
    private bool doMark;
    
    public TickedTimelineAdapter timeline = new TickedTimelineAdapter(960);

    public NodeRelayBehaviour(Node node)
    {
        this.Node = node;
    }

    public void Reset(GraphData data)
    {
        timeline.Reset();
    }

    public bool StartWalk(GraphData data)
    {
        for(int i = 0; i < Node.EdgesOutput.Count; i++)
        {
            Node.EdgesOutput[i].Marked = true;
        }
        Marked = true;
        timeline.SetValue(true, data.tick);
        return Marked;
    }

    public bool Mark(GraphData data)
    {
        doMark = false;
        for(int i = 0; i < Node.EdgesInput.Count; i++)
        {
            // The loop stops at the first input edge that reports a pulse, so doMark is true only
            // if some edge did.
            doMark = Node.EdgesInput[i].CheckPulse(this.Node);
            if (doMark)
            {
                break;
            }
        }
        Marked = false;
        if(doMark == false)
        {
            return false;
        }
        for (int i = 0, len = Node.EdgesOutput.Count; i < len; i++)
        {
            // An output whose reverse edge is carrying a pulse into this node is skipped. The
            // other outputs are marked.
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
    }

    public void UpdateTick(Tick tick)
    {
        timeline.Update(tick);
    }

    public TickedTimelineAdapter Timeline => timeline;
}
