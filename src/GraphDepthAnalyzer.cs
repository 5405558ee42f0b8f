using System.Collections.Generic;

/// <summary>
/// Orders the hubs of a graph by dependency depth without recursion. A hub depends on the hubs feeding it
/// through its DependenciesIn edges (immediate links), which must mark first. Cycles are found (strongly
/// connected groups), one back edge per loop is delayed to break them, and each hub's depth is the longest
/// chain of remaining dependencies above it (0 for a hub nothing feeds).
/// </summary>
public class GraphDepthAnalyzer
{
    public class Result
    {
        /// <summary>
        /// Depth per hub; int.MaxValue for a hub that could not be ordered.
        /// </summary>
        public Dictionary<Hub, int> NodeDepths = new Dictionary<Hub, int>();
        /// <summary>
        /// Each cycle's hubs in the order the search met them.
        /// </summary>
        public List<List<Hub>> CyclicGroups = new List<List<Hub>>();
        public Dictionary<Edge, DelayedEdge> DelayedEdges = new Dictionary<Edge, DelayedEdge>();
        /// <summary>
        /// The hubs sorted by depth; hubs of equal depth keep their order in the analysed list.
        /// </summary>
        public List<Hub> ExecutionOrder = new List<Hub>();
    }

    public virtual Result AnalyzeGraph(List<Hub> hubs)
    {
        var result = new Result();
        var index = new Dictionary<Hub, int>(hubs.Count);
        for (int i = 0; i < hubs.Count; i++)
        {
            if (hubs[i] != null && !index.ContainsKey(hubs[i]))
            {
                index.Add(hubs[i], index.Count);
            }
        }

        var order = new List<Hub>(index.Keys);
        var groups = FindStronglyConnectedGroups(order, index);
        for (int g = 0; g < groups.Count; g++)
        {
            var group = groups[g];
            if (group.Count > 1 || HasSelfDependency(group[0]))
            {
                result.CyclicGroups.Add(BreakCycle(group, index, result.DelayedEdges));
            }
        }

        ComputeDepths(order, index, result);
        return result;
    }

    /// <summary>
    /// The edges a hub waits on: its dependencies whose feeding hub is part of the analysis.
    /// </summary>
    protected IEnumerable<Edge> Dependencies(Hub hub, Dictionary<Hub, int> index)
    {
        var deps = hub.DependenciesIn;
        for (int i = 0; i < deps.Count; i++)
        {
            if (deps[i] != null && deps[i].HubA != null && index.ContainsKey(deps[i].HubA))
            {
                yield return deps[i];
            }
        }
    }

    static bool HasSelfDependency(Hub hub)
    {
        var deps = hub.DependenciesIn;
        for (int i = 0; i < deps.Count; i++)
        {
            if (deps[i] != null && deps[i].HubA == hub) return true;
        }
        return false;
    }

    /// <summary>
    /// Tarjan's algorithm with an explicit stack, walking from each hub to the hubs it depends on.
    /// </summary>
    protected List<List<Hub>> FindStronglyConnectedGroups(List<Hub> hubs, Dictionary<Hub, int> index)
    {
        var groups = new List<List<Hub>>();
        int counter = 0;
        var visitIndex = new Dictionary<Hub, int>();
        var lowLink = new Dictionary<Hub, int>();
        var onStack = new HashSet<Hub>();
        var stack = new Stack<Hub>();
        var work = new Stack<KeyValuePair<Hub, IEnumerator<Edge>>>();

        for (int i = 0; i < hubs.Count; i++)
        {
            if (visitIndex.ContainsKey(hubs[i])) continue;

            visitIndex[hubs[i]] = lowLink[hubs[i]] = counter++;
            stack.Push(hubs[i]);
            onStack.Add(hubs[i]);
            work.Push(new KeyValuePair<Hub, IEnumerator<Edge>>(hubs[i], Dependencies(hubs[i], index).GetEnumerator()));

            while (work.Count > 0)
            {
                var top = work.Peek();
                Hub hub = top.Key;

                if (top.Value.MoveNext())
                {
                    Hub next = top.Value.Current.HubA;
                    if (!visitIndex.ContainsKey(next))
                    {
                        visitIndex[next] = lowLink[next] = counter++;
                        stack.Push(next);
                        onStack.Add(next);
                        work.Push(new KeyValuePair<Hub, IEnumerator<Edge>>(next, Dependencies(next, index).GetEnumerator()));
                    }
                    else if (onStack.Contains(next))
                    {
                        lowLink[hub] = System.Math.Min(lowLink[hub], visitIndex[next]);
                    }
                    continue;
                }

                work.Pop();
                if (work.Count > 0)
                {
                    Hub parent = work.Peek().Key;
                    lowLink[parent] = System.Math.Min(lowLink[parent], lowLink[hub]);
                }

                if (lowLink[hub] == visitIndex[hub])
                {
                    var group = new List<Hub>();
                    Hub member;
                    do
                    {
                        member = stack.Pop();
                        onStack.Remove(member);
                        group.Add(member);
                    } while (member != hub);

                    // In analysed-list order, so results do not depend on the search's path.
                    group.Sort((a, b) => index[a].CompareTo(index[b]));
                    groups.Add(group);
                }
            }
        }

        return groups;
    }

    /// <summary>
    /// Searches the cycle from its first hub along dependencies inside it; each edge that reaches a hub
    /// still on the search path closes a loop and is delayed. Returns the group's hubs in search order.
    /// </summary>
    protected virtual List<Hub> BreakCycle(List<Hub> group, Dictionary<Hub, int> index, Dictionary<Edge, DelayedEdge> delayed)
    {
        var inGroup = new HashSet<Hub>(group);
        var depth = new Dictionary<Hub, int>();
        var onPath = new HashSet<Hub>();
        var visited = new List<Hub>();
        var work = new Stack<KeyValuePair<Hub, IEnumerator<Edge>>>();

        for (int i = 0; i < group.Count; i++)
        {
            if (depth.ContainsKey(group[i])) continue;

            depth[group[i]] = 0;
            onPath.Add(group[i]);
            visited.Add(group[i]);
            work.Push(new KeyValuePair<Hub, IEnumerator<Edge>>(group[i], Dependencies(group[i], index).GetEnumerator()));

            while (work.Count > 0)
            {
                var top = work.Peek();
                if (!top.Value.MoveNext())
                {
                    onPath.Remove(top.Key);
                    work.Pop();
                    continue;
                }

                Edge edge = top.Value.Current;
                Hub next = edge.HubA;
                if (!inGroup.Contains(next)) continue;

                if (onPath.Contains(next))
                {
                    if (!delayed.ContainsKey(edge))
                    {
                        int length = depth[top.Key] - depth[next] + 1;
                        delayed.Add(edge, new DelayedEdge(edge, length, (int)next.index) { isDelayed = true });
                    }
                }
                else if (!depth.ContainsKey(next))
                {
                    depth[next] = depth[top.Key] + 1;
                    onPath.Add(next);
                    visited.Add(next);
                    work.Push(new KeyValuePair<Hub, IEnumerator<Edge>>(next, Dependencies(next, index).GetEnumerator()));
                }
            }
        }

        return visited;
    }

    /// <summary>
    /// Longest dependency chain above each hub over the edges that are not delayed (Kahn's order).
    /// </summary>
    protected void ComputeDepths(List<Hub> hubs, Dictionary<Hub, int> index, Result result)
    {
        var waiting = new Dictionary<Hub, int>(hubs.Count);
        var dependants = new Dictionary<Hub, List<Hub>>(hubs.Count);

        for (int i = 0; i < hubs.Count; i++)
        {
            waiting[hubs[i]] = 0;
            dependants[hubs[i]] = new List<Hub>();
            result.NodeDepths[hubs[i]] = int.MaxValue;
        }

        for (int i = 0; i < hubs.Count; i++)
        {
            foreach (var edge in Dependencies(hubs[i], index))
            {
                if (result.DelayedEdges.ContainsKey(edge)) continue;
                waiting[hubs[i]]++;
                dependants[edge.HubA].Add(hubs[i]);
            }
        }

        var ready = new Queue<Hub>();
        for (int i = 0; i < hubs.Count; i++)
        {
            if (waiting[hubs[i]] == 0)
            {
                result.NodeDepths[hubs[i]] = 0;
                ready.Enqueue(hubs[i]);
            }
        }

        while (ready.Count > 0)
        {
            Hub hub = ready.Dequeue();
            int depth = result.NodeDepths[hub];
            var next = dependants[hub];
            for (int i = 0; i < next.Count; i++)
            {
                Hub dependant = next[i];
                int current = result.NodeDepths[dependant];
                if (current == int.MaxValue || current < depth + 1)
                {
                    result.NodeDepths[dependant] = depth + 1;
                }
                if (--waiting[dependant] == 0)
                {
                    ready.Enqueue(dependant);
                }
            }
        }

        result.ExecutionOrder.AddRange(hubs);
        result.ExecutionOrder.Sort((a, b) =>
        {
            int byDepth = result.NodeDepths[a].CompareTo(result.NodeDepths[b]);
            return byDepth != 0 ? byDepth : index[a].CompareTo(index[b]);
        });
    }
}
