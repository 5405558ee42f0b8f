/*
 * Mark fires on the first input edge that carries a pulse for this node. If that edge's reverse
 * has the type AntiForward, every output is marked. Otherwise, only outputs whose reverse edge is
 * itself carrying a pulse towards this node are marked, so the pulse is sent back along the edges
 * it is arriving on. StartWalk changes nothing and returns whatever Marked was last left at.
 */
using UnityEngine;
using MonsterLove.Data;

public class NodeReverseBehaviour : INodeBehaviour, INodeBehaviourTimeline
{
    public bool Marked { get; set; }

    public Node Node { get; set; }

    TickedTimelineAdapter timeline = new TickedTimelineAdapter(960);

    public NodeReverseBehaviour(Node node)
    {
        this.Node = node;
    }

    public void Reset(GraphData data)
    {
        timeline.Reset();
    }

    public bool StartWalk(GraphData data)
    {
        return Marked;
    }

    public bool Mark(GraphData data)
    {
        Marked = false;
        
        // Set only when the pulsing edge's reverse is AntiForward. It lets the pulse go out on
        // every output.
        bool sendThru = false;

        for (int i = 0; i < Node.EdgesInput.Count; i++)
        {
            Edge e = Node.EdgesInput[i];
            if(e.CheckPulse(this.Node))
            {
                // Only the first pulsing edge is inspected, because of the break below.
                if(e.Reverse.EdgeType == Edge.Types.AntiForward)
                {
                    sendThru = true;
                }

                Marked = true;
                break;
            }
        }

        if (Marked)
        {
            for (int i = 0; i < Node.EdgesOutput.Count; i++)
            {
                // Without sendThru, this is the inverse of the relay's filter: it keeps only the
                // outputs with an incoming reverse pulse.
                if (sendThru || Node.EdgesOutput[i].Reverse.CheckPulse(this.Node))
                {
                    Node.EdgesOutput[i].Marked = true;
                }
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
