/*
 * Passes a pulse through a node: when any input edge pulses, it counts the pulse and marks one
 * output edge, normally the first but the second on each limit-th count. StopWalk clears the
 * count, and TargetActor returns the HubB actor of the edge last chosen.
 */
using System;
using UnityEngine;

class NodeProgramBehvaiour : INodeBehaviour, INodeBehaviourWithTarget
{
    private bool doMark = false;
    private int count;
    private int currentEdge;
    public int limit = 1;

    public NodeProgramBehvaiour(Node node)
    {
        Node = node;
    }

    public bool Marked { get;set; }

    public Node Node {get;set;}

    public event System.Action Changed;


    public void Reset(GraphData data)
    {
        
    }

    public  bool StartWalk(GraphData data)
    {
        count++;
        if (Node.EdgesOutput.Count > 0)
        {
            Node.EdgesOutput[0].Marked = true;
        }
        Marked = true;
        return Marked;
    }

    public  bool Mark(GraphData data)
    {
        doMark = false;
        for (int i = 0; i < Node.EdgesInput.Count; i++)
        {
            // Stops at the first input edge reporting a pulse.
            doMark = Node.EdgesInput[i].CheckPulse(Node, false);
            if(doMark)
                break;
        }

        Marked = false;
        if (doMark == false)
        {
            return false;
        }
        count++;
        currentEdge = 0;
        // With limit 3, counts 1 and 2 pick edge 0 and count 3 picks edge 1; limit 1 always picks
        // edge 1.
        if (count % limit == 0)
        {
            currentEdge = 1;
        }
        // Without that output edge, nothing is marked, yet the node still marks itself.
        if (Node.EdgesOutput.Count > currentEdge)
        {
            Node.EdgesOutput[currentEdge].Marked = true;
        }
        Marked = true;
        return doMark;
    }

    public  void StopWalk(GraphData data)
    {
        count = 0;
    }

    public void UpdateTick(Tick tick)
    {
        
    }

    public IActor TargetActor
    {
        get
        {
            if (currentEdge>=0 && currentEdge<Node.EdgesOutput.Count)
            {
                return Node.EdgesOutput[currentEdge].HubB.Actor;
            }

            return null;
        }
        set
        {
            
        }
    }
}
