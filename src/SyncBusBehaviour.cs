/// <summary>
/// Drives a message bus as a graph behaviour. Each Mark first advances the bus with a 960-tick
/// graduation window. Then every marked input edge whose source behaviour is filtered queues its
/// key at the current tick, and the bus advances again. A key queued at tick 1000 waits until tick
/// 1920, while one queued at tick 960 graduates at once. When the bus holds messages, output edges
/// to filtered behaviours are marked only if the bus holds their key, and all other outputs are
/// always marked. StopWalk clears the bus, and Node always throws.
/// </summary>
public class SyncBusBehaviour<T> : INodeBehaviour
{
    public SyncBusBehaviour(MessageBus<T> messageBus)
    {
        bus = messageBus;
    }
    public bool Marked { get; set; }

    public void Reset(GraphData data)
    {
    }

    public bool StartWalk(GraphData data)
    {
        return Mark(data);
    }

    public bool Mark(GraphData data)
    {
        bus.Advance(data.tick.tickTime, 960);

        bool hasMessage = false; 
        for (int i=0; i<bus.Hub.EdgesInput.Count; i++)
        {
            var edge = bus.Hub.EdgesInput[i];
            var graphNode = edge.HubA.Behaviour as INodeBehaviourFiltered<T>;
            if (graphNode != null)
            {
                if (edge.Marked)
                {
                    bus.AddMessage(graphNode.Key, data.tick.tickTime);
                    bus.Advance(data.tick.tickTime, 960);
                }
            }
        }
        if (bus.Count > 0)
        {
            hasMessage = true;
        }
        Marked = hasMessage;
        if (Marked)
        {
            for (int i= 0; i<bus.Hub.EdgesOutput.Count; i++)
            {
                var edge = bus.Hub.EdgesOutput[i];
                var filterBehaviour = edge.HubB.Behaviour as INodeBehaviourFiltered<T>;

                if (filterBehaviour != null)
                {
                    hasMessage = bus.HasMessage(filterBehaviour.Key);
                    if (hasMessage)
                    {
                        edge.Marked = true;
                    }
                }
                else
                {
                    edge.Marked = true;
                }
            }
        }
        return Marked;

    }

    public void StopWalk(GraphData data)
    {
        bus.Clear();
    }

    public void UpdateTick(Tick tick)
    {
       
    }
    public Node Node 
    {
        get => throw new System.Exception("Trying to access message bus as a Node");
        set => throw new System.Exception("Trying to access message bus as a Node");
    }
    private MessageBus<T> bus;

}
