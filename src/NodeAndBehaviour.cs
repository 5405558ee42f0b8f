/*
 * Implements an AND gate node that passes a pulse on only when at least two input edges carry a
 * pulse in the same step. It records first-input and second-input presence on timelines, and a
 * graphic can follow those timelines.
 */
using UnityEngine;
using MonsterLove.Data;
internal class NodeAndBehaviour : INodeBehaviour, INodeBehaviourTimeline
{

    public NodeAndBehaviour(Node node)
    {
        Node = node ;
    }
    public bool Marked { get; set; }

    public Node Node { get; set; }


    public MonsterLove.Data.TickedTimelineAdapter Timeline => timeline;


    public void Reset(GraphData data)
    {
        timeline.Reset();
        hasFirstInput.Reset();
        hasSecondInput.Reset();
    }

    /// <summary>
    /// Marks every output edge and returns false only when the node has no outputs.
    /// </summary>
    public bool StartWalk(GraphData state)
    {
        bool hasInput = false;
        foreach (var to in Node.EdgesOutput)
        {
            to.Marked = true;
            hasInput = true;
        }
        return hasInput;
    }

    /// <summary>
    /// Counts the input edges that carry a pulse into this hub and keeps the last such pulse. The
    /// input timelines are updated before the gate decides.
    /// </summary>
    public bool Mark(GraphData state)
    {
        count = 0;
        Pulse pulse = null;
        for (int i=0; i<Node.EdgesInput.Count; i++)
        {
            var from = Node.EdgesInput[i];
            if (from.CheckPulse(Node.Hub, out Pulse initPulse))
            {
                pulse = initPulse;
                count++;
            }
        }
        hasFirstInput.SetValue(count >= 1, state.tick);
        hasSecondInput.SetValue(count >= 2, state.tick);
        hasFirstInput.Update(state.tick);
        hasSecondInput.Update(state.tick);

        Marked = false;

        bool hasIt = true;
        if (count < 2)
        {
            if (count == 1 && Main.DebugGraph)
            {
                Debug.LogFormat("{0}_AND FAILED delta {1} {2} ", state.tick.tickTime, state.deltaTicks, Node.instance.name);
            }
            hasIt = false;
            // With a single input, that input's pulse is marked as blocked.
            if (pulse != null)
            {
                pulse.Blocked = true;
            }
        }
        else
        {
            for (int i=0; i<Node.EdgesOutput.Count; i++)
            {
                // Output edges whose reverse edge already carries a pulse from this node are left
                // unmarked.
                if (!Node.EdgesOutput[i].Reverse.CheckPulse(Node, false))
                {
                    Node.EdgesOutput[i].Marked = true;
                }
            }
            Marked = true;
            // The main timeline is set true only when the gate passes; StopWalk sets it back to
            // false.
            timeline.SetValue(hasIt, state.tick);
        }
        return hasIt;

    }

    public void StopWalk(GraphData data)
    {
        timeline.SetValue(false, data.tick);
        hasFirstInput.SetValue(false, data.tick);
        hasSecondInput.SetValue(false, data.tick);

    }

    public void UpdateTick(Tick tick)
    {
        timeline.Update(tick);
        hasFirstInput.Update(tick);
        hasSecondInput.Update(tick);
    }

    /// <summary>
    /// time between reception of message and exhaution. Duration is construct parameter.
    /// </summary>
    public MonsterLove.Data.TickedTimelineAdapter timeline = new MonsterLove.Data.TickedTimelineAdapter(960);

    /// <summary>
    /// Marked if this node has a valid input this step.
    /// </summary>
    public MonsterLove.Data.TickedTimelineAdapter hasFirstInput = new MonsterLove.Data.TickedTimelineAdapter(960);
    /// <summary>
    /// Becomes true only when two or more inputs pulse in the same step.
    /// </summary>
    public MonsterLove.Data.TickedTimelineAdapter hasSecondInput = new MonsterLove.Data.TickedTimelineAdapter(960);
    /// <summary>
    /// Length of timeline in ticks.
    /// </summary>
    private int duration = 960;
    private bool doMark = false;
    int count = 0;
}
