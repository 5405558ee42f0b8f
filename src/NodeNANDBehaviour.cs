/// <summary>
/// Implements a NAND node that fires on a fixed period equal to the node's Length. StartWalk marks
/// every output edge and resets the elapsed time. Each Mark adds the step's ticks; once the elapsed
/// time reaches Length, the node fires unless two or more inputs carry a pulse, and subtracts
/// Length so the remainder carries over. For example, with a Length of 960 and steps of 400, the
/// checks happen at 1200 and then 2000, leaving 240. TicksRemaining is Length minus the elapsed
/// time.
/// </summary>
internal class NodeNANDBehaviour : INodeBehaviour
{
    public NodeNANDBehaviour(Node node)
    {
        Node = node;
    }
    public bool Marked { get; set; }

    public Node Node { get; set; }

    public int TicksRemaining {
        get {

            return Node.Length - elapsedTime;
        }
    }

    public void Reset(GraphData data)
    {
    }

    public bool StartWalk(GraphData data)
    {
        for (int i=0; i<Node.EdgesOutput.Count; i++)
        {
            Node.EdgesOutput[i].Marked = true;
        }
        Marked = true;
        elapsedTime = 0;
        return Marked;
    }

    public bool Mark(GraphData data)
    {
        
        Marked = false;
        elapsedTime += data.deltaTicks;

        if (elapsedTime - Node.Length >= 0) {
            bool go = true;

            int count = 0;
            for (int i = 0; i < Node.EdgesInput.Count; i++)
            {
                if (Node.EdgesInput[i].CheckPulse(Node, false))
                {
                    count++;
                }
            } 
            if (count >= 2)
            {
                go = false;
            }

            if (go)
            {        
                for (int i = 0; i < Node.EdgesOutput.Count; i++)
                {
                    Node.EdgesOutput[i].Marked = true;
                }
                Marked = true;
            }            
            elapsedTime -= Node.Length;
        }
        return Marked;
    }

    public void StopWalk(GraphData data)
    {
        elapsedTime = 0;
    }

    public void UpdateTick(Tick tick)
    {

    }

    private bool doMark = false;
    private int elapsedTime = 0;
    int lastTime = 0;
}
