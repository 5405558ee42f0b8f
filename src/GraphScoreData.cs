/*
 * Result record of a score pass. ScoreGraph fills the loop fields through Update and sets perc,
 * and Complete combines them into a single finished check.
 */
using System.Collections.Generic;
using UnityEngine;

public class GraphScoreData {
    public bool hasLoop;
    public int lamda;
    public int mu;
    /// <summary>
    /// Filled from ScoreGraph's hare, the length of the scored sequence.
    /// </summary>
    public int nodeCount;
    public Node startNode;
    public bool hasInnerLoop;
    public bool hasShortCircuit;
    public float perc;
    public bool hasAllNodes;
    public List<List<IActor>> nodeTimeline;
    public List<Node> excludedNodes = new List<Node>();

    /// <summary>
    /// Leaves perc, hasAllNodes, startNode and excludedNodes untouched.
    /// </summary>
    public void Update(bool hasLoop, int lamda, int mu, int nodeCount, bool hasInnerLoop, bool hasShortCircuit, List<List<IActor>> nodeTimeline) {
        this.nodeTimeline = nodeTimeline;
        this.hasInnerLoop = hasInnerLoop;
        this.hasLoop = hasLoop;
        this.lamda = lamda;
        this.mu = mu;
        this.nodeCount = nodeCount;
        this.hasShortCircuit = hasShortCircuit;
    }

    public bool Complete {
        // All three must hold: a loop that covers every hub, hasAllNodes, and perc at 1 or more.
        get { return hasLoop && hasAllNodes && perc >= 1f; }
    }
}
