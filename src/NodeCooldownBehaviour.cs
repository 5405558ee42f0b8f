/*
 * Runs a cooldown node in the pulse graph. An input pulse, or a walk start, switches its bit on.
 * While the bit is on, further pulses on the first input only restart the counter, and the node
 * does not fire again. UpdateTick adds 30 to the counter on each tick and switches the bit and the
 * timeline off once the counter reaches the timeline's tickLength. StartWalk marks every output
 * only on every third call after a StopWalk.
 */
using UnityEngine;
using MonsterLove.Data;

public class NodeCooldownBehaviour : INodeBehaviour, INodeBehaviourTimeline
{
    /// <summary>
    /// Backing field for BitOn. Mark reads the field directly, while other methods go through the
    /// property.
    /// </summary>
    bool bitOn;
    /// <summary>
    /// Counts StartWalk calls since the last StopWalk. StopWalk and the third call set it back to
    /// zero.
    /// </summary>
    int count = 0;

    public bool Marked { get; set; }

    public Node Node { get; set; }

    public TickedTimelineAdapter timeline = new TickedTimelineAdapter(180);
    public TickedProperty<int> counter = new TickedProperty<int>(0);

    public NodeCooldownBehaviour(Node node)
    {
        this.Node = node;
    }

    public void Reset(GraphData data)
    {
        BitOn = false;
        timeline.Reset();
        counter.Reset(0);
    }

    public bool StartWalk(GraphData data)
    {
        BitOn = true;

        // Trace from count 0: the first call leaves count at 1 and the second leaves it at 2. The
        // third call sees 2, marks all outputs, zeroes the counter, and ends with count back at 1.
        if(count >= 2)
        {
            count = 0;
            for (int i = 0; i < Node.EdgesOutput.Count; i++)
            {
                Node.EdgesOutput[i].Marked = true;
            }

            counter.SetValue(0, data.tick);
        }
        count++;

        Marked = true;
        timeline.SetValue(true, data.tick);
        return Marked;
    }

    public bool Mark(GraphData data)
    {
        Marked = false;
        // While off, the first input edge that carries a pulse for this node marks the node and
        // starts the cooldown. Outputs are not marked here.
        if(!bitOn)
        {
            for (int i = 0; i < Node.EdgesInput.Count; i++)
            {
                if (Node.EdgesInput[i].CheckPulse(this.Node))
                {
                    Marked = true;
                    BitOn = true;
                    timeline.SetValue(true, data.tick);
                    break;
                }
            }
        }
        else
        {
            // While on, only edge 0 is checked. A pulse there restarts the cooldown from zero
            // instead of marking the node.
            if (Node.EdgesInput.Count > 0)
            {
                if (Node.EdgesInput[0].CheckPulse(Node, false) == true)
                {
                    counter.SetValue(0, data.tick);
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
        timeline.SetValue(false, data.tick);
        count = 0;
    }

    public void UpdateTick(Tick tick)
    {
        // The counter grows by 30 per tick even while the bit is off. With a tickLength of 180,
        // the bit goes off on the sixth tick after a reset to zero.
        counter.SetValue(counter.Value + 30, tick); counter.Update(tick);
        if(counter.Value >= timeline.tickLength)
        {
            timeline.SetValue(false, tick);
            BitOn = false;
        }
        else
        {
            timeline.SetValue(true, tick);
        }
        timeline.Update(tick);
    }

    public TickedTimelineAdapter Timeline => this.timeline;
}
