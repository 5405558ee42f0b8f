using System.Collections.Generic;

/// <summary>
/// Marks a graph's hubs in dependency-depth order (GraphDepthAnalyzer) instead of Graph's recursive
/// ExecuteMark, so deep chains cannot overflow the stack. InitializeDepthExecution analyses the graph
/// once and keeps the order; CleanupDepthExecution forgets it. The hub set analysed is the graph's hubs
/// plus every hub feeding them, as ExecuteMark would reach.
/// </summary>
public static class GraphDepthExtensions
{
    class DepthState
    {
        public int hubCount;
        public GraphDepthAnalyzer.Result result;
    }

    static readonly Dictionary<Graph, DepthState> states = new Dictionary<Graph, DepthState>();

    public static GraphDepthAnalyzer.Result InitializeDepthExecution(this Graph graph)
    {
        var hubs = CollectHubs(graph);
        var state = new DepthState
        {
            hubCount = graph.hubs.Count,
            result = new GraphDepthAnalyzer().AnalyzeGraph(hubs)
        };
        states[graph] = state;
        return state.result;
    }

    /// <summary>
    /// Marks each hub not yet visited this step, shallowest first, the way ExecuteMark does (Visited is
    /// set before Mark). Returns whether any of the graph's own hubs marked. Analyses the graph first if
    /// it was not initialised or its hubs changed.
    /// </summary>
    public static bool ExecuteWithDepthOrder(this Graph graph, GraphData data)
    {
        DepthState state;
        if (!states.TryGetValue(graph, out state) || state.hubCount != graph.hubs.Count)
        {
            graph.InitializeDepthExecution();
            state = states[graph];
        }

        var own = new HashSet<Hub>(graph.hubs);
        bool anyMarked = false;
        var order = state.result.ExecutionOrder;
        for (int i = 0; i < order.Count; i++)
        {
            Hub hub = order[i];
            if (hub.Behaviour == null)
            {
                continue;
            }

            bool marked;
            if (hub.Visited)
            {
                marked = hub.Behaviour.Marked;
            }
            else
            {
                hub.Visited = true;
                marked = hub.Behaviour.Mark(data);
            }

            if (own.Contains(hub))
            {
                anyMarked |= marked;
            }
        }

        return anyMarked;
    }

    public static void CleanupDepthExecution(this Graph graph)
    {
        if (graph != null)
        {
            states.Remove(graph);
        }
    }

    static List<Hub> CollectHubs(Graph graph)
    {
        var hubs = new List<Hub>(graph.hubs);
        var seen = new HashSet<Hub>(hubs);
        for (int i = 0; i < hubs.Count; i++)
        {
            var deps = hubs[i].DependenciesIn;
            for (int d = 0; d < deps.Count; d++)
            {
                Hub feeder = deps[d] != null ? deps[d].HubA : null;
                if (feeder != null && seen.Add(feeder))
                {
                    hubs.Add(feeder);
                }
            }
        }
        return hubs;
    }
}
