/*
 * Undoable editor commands that create an edge, a node or a tile through their managers. The node
 * and tile commands record the new object's cell position in Execute. Revert finds the tile at
 * that position again, so undo acts on whatever currently sits there. Their static Perform runs
 * the command through UndoManager and returns the created object.
 */
using Cadence;
using UnityEngine;

public struct CmdAddEdge : ICommand
{
	private EdgeManager edgeManager;
	private Edge.Types edgeKind;
	Hub hubA;
	Hub hubB;
	Edge edge;

	public CmdAddEdge(Hub hubA, Hub hubB, Edge.Types edgeKind)
	{
		this.edgeManager = Main.GetManager<EdgeManager>();
		this.edgeKind = edgeKind;
		this.hubA = hubA;
		this.hubB = hubB;
		this.edge = null;
	}

	public void Execute()
	{
		Debug.LogWarning("Todo: support Edge(actorA, actorB)");
		this.edge = this.edgeManager.AddEdge(this.hubA, this.hubB, this.edgeKind);
	}

	public void Revert() {
		Debug.LogWarning("Make this Edge.Destroy() for consistency");
		// Removes whatever edge joins the two hubs' actors, rather than the stored edge.
		this.edgeManager.DeleteEdge(this.hubA.Actor, this.hubB.Actor);
	}
}

public class CmdEmptyAddNode : ICommand
{
	private Node.Types nodeType;
	private Vector3 worldPos;

	private Node node;
	private Vector3 cellPos;

	public static Node Perform(Node.Types nodeType, Vector3 worldPos) {
		var cmd = new CmdEmptyAddNode()
		{
			nodeType = nodeType,
			worldPos = worldPos
		};
		Main.GetManager<UndoManager>().Execute(cmd);
		// yoink you going to need this bruddah
		var node = cmd.node;
		// Only cellPos stays in the command kept for undo; the node reference is cleared.
		cmd.node = null;
		return node;
	}

	public void Execute()
	{
		this.node = Main.GetManager<NodeManager>().AddNode( nodeType, worldPos ).node;
		this.cellPos = this.node.Cell.CellPosition;
	}

	public void Revert() {
		// If no tile is at the cell, Revert does nothing.
		var nodoTile = Main.GetManager<TileManager>().FindTileByCellPos(this.cellPos);
		if (nodoTile != null) {
			nodoTile.Destroy();
		}
	}
}


public class CmdEmptyAddTile : ICommand
{
	private Tile.Types tileType;
	private Vector3 pos;

	private Tile tile;
	private Vector3 cellPos;

	public static Tile Perform(Tile.Types tileType, Vector3 pos) {
		var cmd = new CmdEmptyAddTile()
		{
			tileType = tileType,
			pos = pos
		};
		Main.GetManager<UndoManager>().Execute(cmd);
		// yoink you going to need this bruddah
		var tile = cmd.tile;
		cmd.tile = null;
		return tile;
	}

	public void Execute()
	{
		this.tile = Main.GetManager<TileManager>().AddTile(tileType, pos);
		this.cellPos = this.tile.Cell.CellPosition;
	}

	public void Revert() {
		var nodoTile = Main.GetManager<TileManager>().FindTileByCellPos(this.cellPos);
		if (nodoTile != null) {
			nodoTile.Destroy();
		}
	}
}
