using UnityEngine;

/// <summary>
/// Example demonstrating how to use the depth-based execution system
/// </summary>
public class GraphExecutionExample : MonoBehaviour {
    [Header("Example Usage")]
    public Graph exampleGraph;

    /// <summary>
    /// Runs only when a graph has been assigned in the inspector.
    /// </summary>
    private void Start() {
        if (exampleGraph != null) {
            DemonstrateDepthBasedExecution();
        }
    }

    private void DemonstrateDepthBasedExecution() {
        // Initialize depth-based execution for the graph
        GraphDepthExtensions.InitializeDepthExecution(exampleGraph);
        
        Debug.Log("Graph initialized for depth-based execution");

        // Execute the graph using depth-based ordering
        GraphData data = new GraphData();
        // Starts from tick 0, every field of the Tick zero.
        data.tick = new Tick(0, 0, 0);
        
        exampleGraph.ExecuteWithDepthOrder(data);
        
        Debug.Log("Graph executed with depth-based ordering - no stack overflow risk!");
    }

    private void OnDestroy() {
        if (exampleGraph != null) {
            // Releases the depth-execution state made in Start.
            GraphDepthExtensions.CleanupDepthExecution(exampleGraph);
        }
    }
} 
