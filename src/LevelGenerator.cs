/*
 * Spawns random nodes and edges into the graph, deletes every edge, and loads then re-saves each
 * campaign level, all through the managers that Awake fetches from Main. Awake must run before any
 * other method, since it fills both the manager fields and the list of node types Generate picks
 * from.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class LevelGenerator : MonoBehaviour
{
    NodeManager nodeManager;
    EdgeManager edgeManager;
    GraphManager graphManager;
    LevelManager levelManager;
    List<Node.Types> types;

    public float posSpawnRange = 3.5f;
    public float edgeProbabilty;
    public float edgeForwardProbability;

    void Awake()
    {
        nodeManager = Main.GetManager<NodeManager>();
        edgeManager = Main.GetManager<EdgeManager>();
        graphManager = Main.GetManager<GraphManager>();
        levelManager = Main.GetManager<LevelManager>();
        // Copies every Node.Types value into a list, so the removals below leave only the types
        // Generate may pick.
        types = new List<Node.Types>((Node.Types[])System.Enum.GetValues(typeof(Node.Types)));
        types.Remove(Node.Types.Wormhole);
        types.Remove(Node.Types.Sync);
        types.Remove(Node.Types.Program);
        types.Remove(Node.Types.NAND);
        types.Remove(Node.Types.XOR);
        types.Remove(Node.Types.Switch);
    }

    public void Generate()
    {
        var type = types[Random.Range(0, types.Count)];
        var offset = Vector3.up * 3.5f;
        // With the default range of 3.5, y falls between -3.5 and 3.5 before the 3.5 lift, so it
        // lands between 0 and 7; the clamp only changes anything when posSpawnRange is set above
        // 3.5.
        var position = Random.insideUnitSphere * posSpawnRange + offset;
        position.y = Mathf.Max(0, position.y); // clamp to ground
        nodeManager.AddNode(type, position);
    }

    public void GenerateEdge()
    {
        var nodes = nodeManager.Nodes;
        var probability = edgeProbabilty;

        for (int i = 0; i < nodes.Count; i++) {
            var n1 = nodes[i];
            // A Direction node gets at most one outgoing edge, so it is skipped once it has one.
            if(n1.NodeType == Node.Types.Direction && n1.Hub.EdgesOutput.Count >= 1) continue;
            if (Random.value < probability)
            {
                // The target is drawn uniformly from all nodes, including n1 itself.
                var n2 = nodes[Random.Range(0, nodes.Count)];
                var etype = Edge.Types.Default;
                // Direction nodes always get Forward edges, while other nodes get one with
                // probability edgeForwardProbability.
                if(n1.NodeType == Node.Types.Direction) {
                    etype = Edge.Types.Forward;
                } else if (Random.value < edgeForwardProbability) {
                    etype = Edge.Types.Forward;
                }
                if (!edgeManager.EdgeExists(n1, n2))
                {
                    edgeManager.AddEdge(n1, n2, etype);
                }
            }
        }
    }

    public void ClearEdges()
    {
        var nodes = nodeManager.Nodes;
        for (int i = 0; i < nodes.Count; i++)
        {
            var n1 = nodes[i];
            // Walks the list from the end, since edges are deleted from it on each pass.
            for (int j = n1.Hub.EdgesAll.Count - 1; j >= 0; j = Mathf.Min(j - 1, n1.Hub.EdgesAll.Count - 1))
            {
                // The Min in the loop step pulls j back inside the list when one deletion removes
                // more than one entry from EdgesAll.
                var edge = n1.Hub.EdgesAll[j];
                edgeManager.DeleteEdge(edge.HubA.Actor, edge.HubB.Actor);
            }
        }
    }

    public void SaveAll() 
    {
        var campaign = levelManager.LevelsCampaign;
        // This runs as a coroutine so the waits between loading and saving can span frames.
        StartCoroutine(LoadAndSaveLevel(campaign));
    }

    IEnumerator LoadAndSaveLevel(LevelsRoot campaign)
    {
        for (int i = 0; i < campaign.Count; i++)
        {

            levelManager.Load(i);
            // Each level gets 0.3 seconds after loading before it is saved, and another 0.3
            // seconds before the next load, so a 10-level campaign takes about 6 seconds.
            yield return new WaitForSeconds(0.3f);
            levelManager.Save(levelManager.CurrentLevel);

            yield return new WaitForSeconds(0.3f);
        }
    }
}
