/*
 * Toggles on alternate pulses. The first pulse arms the bit without firing. The next pulse clears
 * the bit, marks the node, starts the timeline, and marks each output whose reverse edge is not
 * already pulsing towards this node. bitOnProp mirrors the bit per tick for other code to follow.
 * Reset clears the bit, bitOnProp and the timeline. StartWalk marks all outputs and ends with the
 * bit cleared.
 */
using UnityEngine;
using MonsterLove.Data;

public class NodeStateBehaviour : INodeBehaviour, INodeBehaviourTimeline
{
    private bool bitOn;
    /// <summary>
    /// Scratch result of the input scan in the armed branch. It is overwritten on each call.
    /// </summary>
    private bool doMark;

    public bool Marked { get; set; }

    public Node Node { get; set; }

    TickedTimelineAdapter timeline = new TickedTimelineAdapter(960);

    /// <summary>
    /// Ticked copy of the bit. UpdateTick advances it together with the timeline.
    /// </summary>
    public TickedProperty<bool> bitOnProp = new TickedProperty<bool>(false);

    public NodeStateBehaviour(Node node)
    {
        this.Node = node;
    }

    public void Reset(GraphData data)
    {
        BitOn = false;
        bitOnProp.Reset(false);
        timeline.Reset();
    }

    public bool StartWalk(GraphData data)
    {
        BitOn = true;
        
        if(BitOn)
        {
            for (int i = 0; i < Node.EdgesOutput.Count; i++)
            {
                Node.EdgesOutput[i].Marked = true;
            }
        }
        // Flips the true set above, so after a walk start the bit is off. The next input pulse
        // therefore arms it again instead of firing.
        BitOn = !BitOn;
        Marked = true;
        bitOnProp.SetValue(true, data.tick);
        return Marked;
    }

    public bool Mark(GraphData data)
    {
        Marked = false;
        if (!bitOn)
        {
            for (int i = 0; i < Node.EdgesInput.Count; i++)
            {
                if(Node.EdgesInput[i].CheckPulse(this.Node))
                {
                    // Arming does not count as firing. Marked stays false, and no output is
                    // marked.
                    Marked = false;
                    BitOn = true;
                    bitOnProp.SetValue(true, data.tick);
                    break;
                }
            }
        }
        else
        {
            doMark = false;
            for (int i = 0; i < Node.EdgesInput.Count; i++)
            {
                doMark = Node.EdgesInput[i].CheckPulse(this.Node);
                if (doMark)
                {
                    break;
                }
            }

            // Trace: pulse 1 takes the branch above and sets the bit on. Pulse 2 arrives here,
            // fires, and sets the bit off. Pulse 3 arms the bit again.
            if (doMark)
            {
                Marked = true;
                BitOn = false;
                bitOnProp.SetValue(false, data.tick);
                timeline.SetValue(true, data.tick);

                for (int i = 0; i < Node.EdgesOutput.Count; i++)
                {
                    if(!Node.EdgesOutput[i].Reverse.CheckPulse(this.Node))
                        Node.EdgesOutput[i].Marked = true;
                }
            }
        }
        return Marked;
    }

    public bool BitOn { get => bitOn;
        set => bitOn = value; 
    }
    
    

    public void StopWalk(GraphData data)
    {
        BitOn = false;
        bitOnProp.SetValue(false, data.tick);
        timeline.SetValue(false, data.tick);
    }

    public void UpdateTick(Tick tick)
    {
        timeline.Update(tick);
        bitOnProp.Update(tick);
    }

    public TickedTimelineAdapter Timeline => timeline;
}
