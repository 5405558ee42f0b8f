/*
 * Forwards an input pulse to every output without any filtering. Mark fires when at least one
 * input edge carries a pulse for this node. It then marks all outputs and sets the timeline true.
 * StartWalk marks all outputs but does not touch the timeline. StopWalk sets the timeline false,
 * and UpdateTick only advances it.
 */
using UnityEngine;
using MonsterLove.Data;

public class NodeRPlusBehaviour : INodeBehaviour, INodeBehaviourTimeline
{
    public bool Marked { get; set; }

    public Node Node { get; set; }

    TickedTimelineAdapter timeline = new TickedTimelineAdapter(960);

    public NodeRPlusBehaviour(Node node)
    {
        this.Node = node;
    }

    public void Reset(GraphData data)
    {
        timeline.Reset();
    }

    public bool StartWalk(GraphData data)
    {
        // Each output edge is marked unconditionally, so a walk start always fires this node.
        for(int i = 0; i < Node.EdgesOutput.Count; i++)
        {
            Node.EdgesOutput[i].Marked = true;
        }
        Marked = true;
        return Marked;
    }

    public bool Mark(GraphData data)
    {
        Marked = false;
        for(int i = 0; i < Node.EdgesInput.Count; i++)
        {
            if (Node.EdgesInput[i].CheckPulse(this.Node))
            {
                Marked = true;
                break;
            }
        }
        
        if (Marked)
        {
            // Unlike the relay, this marks outputs even when a pulse is already coming back along
            // them.
            for (int i = 0; i < Node.EdgesOutput.Count; i++)
            {
                Node.EdgesOutput[i].Marked = true;
            }

            timeline.SetValue(true, data.tick);
        }
        return Marked;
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
