using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Integration guide showing how to replace the recursive ExecuteMark method
/// </summary>
public static class GraphIntegrationGuide {
    /// <summary>
    /// Example of how to modify the existing ExecuteWalk method to use depth-based execution
    /// </summary>
    public static void ExecuteMark_NewApproach(this Graph graph, GraphData data) {
        // 1. Initialize depth execution (do this once, e.g., in Start() or when graph is built)
        graph.InitializeDepthExecution();
        
        // 2. Execute using depth-based ordering (replaces recursive ExecuteMark calls)
        graph.ExecuteWithDepthOrder(data);
    }

    /// <summary>
    /// Example method to print analysis results
    /// </summary>
    public static void PrintGraphAnalysis(Graph graph) {
        GraphDepthAnalyzer analyzer = new GraphDepthAnalyzer();
        // Nodes with depth int.MaxValue are left out of the max depth, and an empty set gives 0.
        var result = analyzer.AnalyzeGraph(graph.hubs);
        
        Debug.Log("Graph Analysis:");
        Debug.Log($"- Total nodes: {result.NodeDepths.Count}");
        Debug.Log($"- Cycles detected: {result.CyclicGroups.Count}");
        Debug.Log($"- Edges delayed: {result.DelayedEdges.Count}");
        Debug.Log($"- Max depth: {result.NodeDepths.Values.Where(d => d != int.MaxValue).DefaultIfEmpty(0).Max()}");
        
        foreach (var cycle in result.CyclicGroups) {
            Debug.Log($"Cycle found with {cycle.Count} nodes: {string.Join(" -> ", cycle.Select(h => h.index))}");
        }
        
        foreach (var delayedEdge in result.DelayedEdges.Values) {
            Debug.Log($"Delayed edge: Hub {delayedEdge.edge.HubA.index} -> Hub {delayedEdge.edge.HubB.index} (branch length: {delayedEdge.branchLength})");
        }
    }
    
    /// <summary>
    /// Cycle breaking strategies for deterministic cycle resolution
    /// </summary>
    public enum CycleBreakingStrategy {
        ShortestBranch,     // Delay edges with shortest path to cycle start
        LongestBranch,      // Delay edges with longest path to cycle start  
        HighestIndex,       // Delay edges involving highest index nodes
        LowestIndex,        // Delay edges involving lowest index nodes
        /// <summary>
        /// Random has no case in the switch, so it keeps the order in which edges were gathered.
        /// </summary>
        Random              // Random selection (not recommended for deterministic behavior)
    }
}

/// <summary>
/// Custom cycle breaking implementations
/// </summary>
public class CustomCycleBreaker : GraphDepthAnalyzer {
    
    /// <summary>
    /// Custom cycle breaking strategy implementation
    /// </summary>
    protected virtual List<DelayedEdge> FindBestEdgesToBreak_Custom(List<Hub> cycle, GraphIntegrationGuide.CycleBreakingStrategy strategy) {
        List<DelayedEdge> candidateEdges = new List<DelayedEdge>();
        
        // Add all edges in the cycle as candidates
        for (int i = 0; i < cycle.Count - 1; i++) {
            Edge edge = FindEdgeBetween(cycle[i], cycle[i + 1]);
            if (edge != null) {
                int branchLength = CalculateBranchLength(edge);
                int priority = CalculatePriority(edge);
                
                candidateEdges.Add(new DelayedEdge(edge, branchLength, priority));
            }
        }
        
        // Sort based on strategy
        switch (strategy) {
            case GraphIntegrationGuide.CycleBreakingStrategy.ShortestBranch:
                candidateEdges.Sort((a, b) => a.branchLength.CompareTo(b.branchLength));
                break;
                
            case GraphIntegrationGuide.CycleBreakingStrategy.LongestBranch:
                candidateEdges.Sort((a, b) => b.branchLength.CompareTo(a.branchLength));
                break;
                
            case GraphIntegrationGuide.CycleBreakingStrategy.LowestIndex:
                candidateEdges.Sort((a, b) => a.priority.CompareTo(b.priority));
                break;
                
            case GraphIntegrationGuide.CycleBreakingStrategy.HighestIndex:
                candidateEdges.Sort((a, b) => b.priority.CompareTo(a.priority));
                break;
        }
        
        // Return only the first edge as delayed
        List<DelayedEdge> result = new List<DelayedEdge>();
        if (candidateEdges.Count > 0) {
            result.Add(candidateEdges[0]);
            candidateEdges[0].isDelayed = true;
        }
        
        return result;
    }
    
    /// <summary>
    /// Helper methods for custom cycle breaking
    /// </summary>
    private Edge FindEdgeBetween(Hub from, Hub to) {
        // This stub always returns null, so no candidate edges are ever added.
        return null;
    }
    
    private int CalculateBranchLength(Edge edge) {
        return 1;
    }
    
    private int CalculatePriority(Edge edge) {
        return 0;
    }
} 
