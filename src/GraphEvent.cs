/*
 * Reusable scheduled event that carries one callback and one payload. A Reset method sets the
 * tick, payload and type, and Dispatch chooses the callback by type and casts the payload back.
 */
using System;

internal class GraphEvent : AudioEvent
{
	public enum Types { Node, Edge, Bool, Simple, Pulse}
	
    public Types evtType;
	public Action callback;
	public Action<bool> boolCallback;
	public Action<Node> nodeCallback;
	public Action<Edge> edgeCallback;
	public Action<Pulse> pulseCallback;
	
	public object item;

    public override void Dispatch()
    {
        // Callbacks left from earlier resets are not cleared, but only the one matching evtType is
        // called. The cast must match the type that Reset set; a bool payload is stored boxed and
        // unboxed here.
        switch (evtType)
        {
        	case Types.Node:
        		nodeCallback((Node) item);
        		break;
			case Types.Edge:
				edgeCallback((Edge) item);
				break;
			case Types.Bool:
        		boolCallback((bool) item); 
				break;
			case Types.Pulse:
				pulseCallback((Pulse) item);
				break;
			case Types.Simple:
				callback();
				break;
        }
    }
	
	/// <summary>
	/// Leaves item as it was, because a Simple dispatch ignores it.
	/// </summary>
	public void ResetSimple(int tick, Action callback)
	{
        this.tick = tick;
    	this.callback = callback;
		evtType = Types.Simple;
	}
	
	public void ResetWithItem(bool flag, int tick, Action<bool> callback)
	{
        Reset(Types.Bool, tick, flag);
		boolCallback = callback;
	}
	
	public void ResetWithItem(Node node, int tick, Action<Node> callback)
	{
        Reset(Types.Node, tick, node);
        nodeCallback = callback;
	}
	
	public void ResetWithItem(Edge edge, int tick, Action<Edge> callback)
	{
        Reset(Types.Edge, tick, edge);
		edgeCallback = callback;
	}
	
	public void ResetWithItem(Pulse pulse, int tick, Action<Pulse> callback)
	{
        Reset(Types.Pulse, tick, pulse);
		pulseCallback = callback;
	}
	
	void Reset<T>(Types evtType, int tick, T item)
	{
		this.item = item;
		this.tick = tick;
		this.evtType = evtType;
	}
}
