/*
 * Node behaviour for a kill bus: it marks itself when any incoming kill edge carries a pulse at
 * the bus hub. It then marks every outgoing kill edge and queues a bus message; Reset, StopWalk
 * and UpdateTick do nothing.
 */
using System.Collections.Generic;

public class KillBusBehaviour : INodeBehaviour {
    public Node Node { get; set; }

    public bool Marked { get; set; }
    public MessageBus<int> Bus { get; set; }

    public KillBusBehaviour(MessageBus<int> killBus) {
        Bus = killBus;
    }

    public void Reset(GraphData data) {

    }

    public bool StartWalk(GraphData data) {
        return Mark(data);
    }

    /// <summary>
    /// Stops checking at the first incoming edge whose CheckPulse succeeds. Marked is overwritten
    /// on every call, so a call without a pulse clears it.
    /// </summary>
    public bool Mark(GraphData data) {
        bool triggered = false;

        List<Edge> incomingEdges = Bus.Hub.KillIn;
        for (int i = 0; i < incomingEdges.Count; i++) {
            if(incomingEdges[i].CheckPulse(Bus.Hub, false)) {
                triggered = true;
                break;
            }
        }

        Marked = triggered;

        if (Marked) {
            List<Edge> outgoingEdges = Bus.Hub.KillOut;
            for (int j = 0; j < outgoingEdges.Count; j++) {
                outgoingEdges[j].Marked = true;
            }

            // The message is queued one tick after the current one; for example, tick 480 queues
            // at 481.
            Bus.AddMessage(0, data.tick.tickTime + 1);
        }

        return Marked;
    }

    public void StopWalk(GraphData data) {

    }

    public void UpdateTick(Tick tick) {

    }
}
