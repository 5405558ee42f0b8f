/*
 * Checks whether the hub at the end of a proposed link can already reach its start by following
 * DependenciesOut edges. It does a depth-first search over hub indices, sharing one visited set
 * that each DetectFeedback call clears.
 */
using System.Collections.Generic;

public class GraphFeedbackScorer {
    HashSet<uint> visited = new HashSet<uint>();
    private uint target;

    public bool DetectFeedback(Hub from, Hub to) {
        visited.Clear();
        target = from.index;
        return ScoreHub(to, target, visited);
    }

    /// <summary>
    /// Returns true as soon as any reached hub's index equals the target, including the first hub
    /// itself. Visited indices stop revisits, so cycles terminate.
    /// </summary>
    private bool ScoreHub(Hub hub, uint target, HashSet<uint> visited) {
        if (target == hub.index) {
            return true;
        }
        if (visited.Contains(hub.index)) {
            return false;
        }
        visited.Add(hub.index);
        for (int i = 0; i < hub.DependenciesOut.Count; i++) {
            Edge edge = hub.DependenciesOut[i];
            if(ScoreHub(edge.HubB, target, visited)) {
                return true;
            }
        }
        return false;
    }
}
