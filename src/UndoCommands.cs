/*
 * Undoable edit commands run through UndoManager. Track deletion and line drawing undo by
 * reloading a whole LevelData snapshot with IncrementalRestore, then reselecting the previous
 * selection by UID. Actor replacement and the count, shield and trigger setters store only cell
 * positions and values. They find the actor at that cell again on every Execute and Revert, so
 * they keep working after other undo steps have recreated actors. The replace and setter Perform
 * helpers record nothing when the value would not change.
 */
using System.Collections.Generic;
using Cadence;
using UnityEngine;

public struct CmdDeleteTrack : ICommand
{
	private int trackID;
	private LevelData snapshot;
	private string selected;

	public static void Perform(int trackID) {
		var cmd = new CmdDeleteTrack
		{
			trackID = trackID,
		};
		Main.GetManager<UndoManager>().Execute(cmd);
	}

	public void Execute()
	{
		var trackManager = Main.GetManager<TrackManager>();
		var track = trackManager.FindTrackByID(this.trackID);
		// An unknown track leaves snapshot null, which makes Revert do nothing.
		if (track == null) {
			return;
		}

		var levelManager = Main.GetManager<LevelManager>();
		// The snapshot and selection are captured before any tile is destroyed, so Revert can
		// bring back the whole track and its tiles.
		this.snapshot = levelManager.SaveSnapshot(levelManager.CurrentLevel);

		if (Main.GetManager<DrawManager>().activeSelection.Value != null) {
			this.selected = Main.GetManager<DrawManager>().activeSelection.Value.Identity.UID;
		}

		var tileManager = Main.GetManager<TileManager>();
		// Walks backwards so that any removal from Tiles during Destroy cannot shift entries not
		// yet visited.
		for (int i = tileManager.Tiles.Count -1; i >= 0; i--) {
			var tile = tileManager.Tiles[i];
			if ((int)tile.TrackID == track.trackID) {
				tile.Destroy();
			}
		}

		trackManager.DeleteTrack(track);

		// if there are no tiles after deleting a track,
		// we have to add a sync tile or the app flip out because there are no tracks anymore
		if (tileManager.Tiles.Count == 0) {
			tileManager.AddTile(Tile.Types.Sync, Vector3.zero);
		}
	}

	public void Revert() {
		if (snapshot == null) {
			return;
		}
		Main.GetManager<LevelManager>().LoadLevelSnapshot(snapshot, LevelManager.LevelLoadKind.IncrementalRestore);
		if (this.selected != null) {
			IActor selected = Identity.FindItemByID<IActor>(this.selected);
			Main.GetManager<DrawManager>().SetSelected( selected );
		}
	}
}

/// <summary>
/// Snapshot records the level and selection at the moment it is called. The first Execute does
/// nothing, so the edit made after that call stands as-is.
/// </summary>
public class CmdDrawLines : ICommand
{
	private LevelData snapshot;
	private string selected;

	private CmdDrawLines restoreCmd;

	public static CmdDrawLines Snapshot() {
		var levelManager = Main.GetManager<LevelManager>();
		var snapshot = levelManager.SaveSnapshot(levelManager.CurrentLevel);
		var drawManager = Main.GetManager<DrawManager>();
		string selected = null;
		if (drawManager.activeSelection.Value != null) {
			selected = Main.GetManager<DrawManager>().activeSelection.Value.Identity.UID;
		}

		return new CmdDrawLines
		{
			snapshot = snapshot,
			selected = selected,
		};
	}

	public void Execute()
	{
		// if this is a redo *after* a revert, restore the post mod state
		if (restoreCmd != null) {
			Restore(restoreCmd.snapshot, restoreCmd.selected);
		}
	}

	public void Revert() {
		// The first undo saves the current state as restoreCmd before rolling back, so a later
		// redo can return to it. It is taken once and reused for every later redo.
		if (restoreCmd == null) {
			restoreCmd = CmdDrawLines.Snapshot();
		}
		Restore(snapshot, selected);
	}

	void Restore(LevelData snapshot, string selected) {
		if (snapshot == null) {
			return;
		}
		Main.GetManager<LevelManager>().LoadLevelSnapshot(snapshot, LevelManager.LevelLoadKind.IncrementalRestore);
		if (selected != null) {
			IActor selectedActor = Identity.FindItemByID<IActor>(selected);
			Main.GetManager<DrawManager>().SetSelected(selectedActor);
		}
	}
}


public class CmdReplaceActor : ICommand {
	private List<HubEdgeCacheData> replaceEdgeCache = new List<HubEdgeCacheData>(8);
	private List<NoteCacheData> replaceNoteCache = new List<NoteCacheData>();

	private Kind next;
	private Kind prev;
	private Vector3 cellPos;
	private Vector3 worldPos;
	private object prevTileData;

	/// <summary>
	/// Nothing is recorded when the resolved actor already has the requested kind. A tile's
	/// behaviour state is serialized so undo can put it back on the recreated tile.
	/// </summary>
	public static void Perform(IActor current, Kind newKind) {
		current = current.ResolveNodeFromTile();
		if (current.Kind == newKind) {
			return;
		}

		object prevTileData = null;
		Tile tile = current.GetActorAs<Tile>();
		if (tile != null) {
			prevTileData = tile.Behaviour.Serialize();
		}

		var cmd = new CmdReplaceActor {
			cellPos = current.Cell.CellPosition,
			worldPos = current.Cell.WorldPosition,
			prev = current.Kind,
			next = newKind,
			prevTileData = prevTileData
		};

		Main.GetManager<UndoManager>().Execute(cmd);
	}

	public void Execute()
	{
		ReplaceActor(next);
	}

	public void Revert()
	{
		IActor next = ReplaceActor(this.prev);
		var tile = next.GetActorAs<Tile>();
		if (tile != null && this.prevTileData != null) {
			tile.Behaviour.Deserialize(this.prevTileData);
		}
	}

	/// <summary>
	/// Replaces whatever sits at cellPos with an actor of the given kind and reconnects its edges.
	/// </summary>
	IActor ReplaceActor(Kind next)
	{
		Tile tile = Main.GetManager<TileManager>().FindTileByCellPos(cellPos);
		Node node = tile.ResolveNodeFromTile().GetActorAs<Node>();
		Hub hub = node != null ? node.Hub : tile.Hub;
		// Delete actor
		if (replaceEdgeCache.Count <= 0)
		{
			// Edges are cached only while the cache is empty, so the first Execute records the
			// original actor's edges and every later redo or undo reuses that list.
			hub.CacheEdges(replaceEdgeCache);
		}
		if (node != null)
		{
			// Notes are cached only from a node and restored only onto a new node; a tile target
			// gets none.
			node.CacheNotes(replaceNoteCache);
		}

		tile.Destroy();

		// Add actor of new kind
		IActor nextActor = null;
		switch (next.genus)
		{
			case Genus.Node:
				// species is cast to the node or tile enum chosen by genus. Any other genus
				// returns null after the old actor has already been destroyed.
				Node.Types nodeType = (Node.Types)next.species;
				Node newNode = Main.GetManager<NodeManager>().AddNode(nodeType, this.worldPos).node;
				newNode.RestoreCachedNotes(replaceNoteCache);
				nextActor = newNode;
				break;
			case Genus.Tile:
				Tile.Types tileType = (Tile.Types)next.species;
				Tile newTile = Main.GetManager<TileManager>().AddTile(tileType, this.worldPos);
				nextActor = newTile;
				break;
			default:
				return null;
		}

		// Restore edges to new actor
		for (int i = 0; i < replaceEdgeCache.Count; ++i)
		{
			HubEdgeCacheData e = replaceEdgeCache[i];
			IActor actorAtLocation = Main.GetManager<TileManager>().FindTileByCellPos(e.cellPos).ResolveNodeFromTile();
			if (actorAtLocation == null)
			{
				Debug.LogWarning("Something has gone stale in undo data");
				continue;
			}

			// Edge types that Hub.IsEdgeCacheable rejects are skipped. When input is set, the edge
			// is rebuilt from the neighbour into the new actor; otherwise it runs from the new
			// actor out to the neighbour.
			if (Hub.IsEdgeCacheable(e.edgeType))
			{
				if (e.input)
				{
					Main.GetManager<EdgeManager>().AddEdge(actorAtLocation.Hub, nextActor.Hub, e.edgeType);
				}
				else
				{
					Main.GetManager<EdgeManager>().AddEdge(nextActor.Hub, actorAtLocation.Hub, e.edgeType);
				}
			}
		}

		return nextActor;
	}
}

public class CmdSetActorCount : ICommand {
	private int nextCount;
	private int prevCount;
	private Vector3 cellPos;

	public static void Perform(Vector3 cellPos, int count) {
		var actor = Main.GetManager<TileManager>().FindActorByCellPos(cellPos);
		if (actor == null) {
			return;
		}

		var behavior = actor.Hub.Behaviour as INodeBehaviourNumeric;
		if (behavior == null) {
			return;
		}

		// prevCount comes from StartCount, so undo restores the start value through SetCount.
		var cmd = new CmdSetActorCount() {
			nextCount = count,
			prevCount = behavior.StartCount.Value,
			cellPos = cellPos
		};

		if (cmd.nextCount == cmd.prevCount) {
			return;
		}

		Main.GetManager<UndoManager>().Execute(cmd);
	}

	/// <summary>
	/// Each step re-finds the actor by cell and does nothing if it or its numeric behaviour is
	/// gone; the changed actor is then selected.
	/// </summary>
	public void Execute()
	{
		var actor = Main.GetManager<TileManager>().FindActorByCellPos(cellPos);
		if (actor == null) {
			return;
		}

		var behavior = actor.Hub.Behaviour as INodeBehaviourNumeric;
		if (behavior == null) {
			return;
		}

		behavior.SetCount(nextCount);
		Main.GetManager<DrawManager>().SetSelected(actor);
	}

	public void Revert()
	{
		var actor = Main.GetManager<TileManager>().FindActorByCellPos(cellPos);
		if (actor == null) {
			return;
		}

		var behavior = actor.Hub.Behaviour as INodeBehaviourNumeric;
		if (behavior == null) {
			return;
		}

		behavior.SetCount(prevCount);
		Main.GetManager<DrawManager>().SetSelected(actor);
	}
}


public class CmdSetActorShielded : ICommand {
	private bool nextLocked;
	private bool prevLocked;
	private Vector3 cellPos;

	public static void Perform(Vector3 cellPos, bool locked) {
		var actor = Main.GetManager<TileManager>().FindActorByCellPos(cellPos);
		if (actor == null) {
			return;
		}

		var behavior = actor.Hub.Behaviour as INodeBehaviourTrigger;
		if (behavior == null) {
			return;
		}

		var cmd = new CmdSetActorShielded() {
			nextLocked = locked,
			prevLocked = behavior.Shielded.Value,
			cellPos = cellPos
		};

		if (cmd.nextLocked == cmd.prevLocked) {
			return;
		}

		Main.GetManager<UndoManager>().Execute(cmd);
	}

	/// <summary>
	/// Same lookup-and-select pattern as the count command, writing Shielded directly.
	/// </summary>
	public void Execute()
	{
		var actor = Main.GetManager<TileManager>().FindActorByCellPos(cellPos);
		if (actor == null) {
			return;
		}

		var behavior = actor.Hub.Behaviour as INodeBehaviourTrigger;
		if (behavior == null) {
			return;
		}

		behavior.Shielded.Value = nextLocked;
		Main.GetManager<DrawManager>().SetSelected(actor);
	}

	public void Revert()
	{
		var actor = Main.GetManager<TileManager>().FindActorByCellPos(cellPos);
		if (actor == null) {
			return;
		}

		var behavior = actor.Hub.Behaviour as INodeBehaviourTrigger;
		if (behavior == null) {
			return;
		}

		behavior.Shielded.Value = prevLocked;
		Main.GetManager<DrawManager>().SetSelected(actor);
	}
}

public class CmdSetActorTrigger : ICommand {
	private string nextTriggerId;
	private string prevTriggerId;
	private Vector3 cellPos;

	public static void Perform(Vector3 cellPos, string triggerID) {
		var actor = Main.GetManager<TileManager>().FindActorByCellPos(cellPos);
		if (actor == null) {
			return;
		}

		var behavior = actor.Hub.Behaviour as INodeBehaviourTrigger;
		if (behavior == null) {
			return;
		}

		// The new ID is upper-cased before the comparison, so changing "ab" to an existing "AB"
		// records nothing.
		var cmd = new CmdSetActorTrigger() {
			nextTriggerId = triggerID.ToUpperInvariant(),
			prevTriggerId = behavior.TriggerID.Value,
			cellPos = cellPos
		};

		if (cmd.nextTriggerId == cmd.prevTriggerId) {
			return;
		}

		Main.GetManager<UndoManager>().Execute(cmd);
	}

	public void Execute()
	{
		var actor = Main.GetManager<TileManager>().FindActorByCellPos(cellPos);
		if (actor == null) {
			return;
		}

		var behavior = actor.Hub.Behaviour as INodeBehaviourTrigger;
		if (behavior == null) {
			return;
		}

		behavior.TriggerID.Value = nextTriggerId;
		Main.GetManager<DrawManager>().SetSelected(actor);
	}

	public void Revert()
	{
		var actor = Main.GetManager<TileManager>().FindActorByCellPos(cellPos);
		if (actor == null) {
			return;
		}

		var behavior = actor.Hub.Behaviour as INodeBehaviourTrigger;
		if (behavior == null) {
			return;
		}

		behavior.TriggerID.Value = prevTriggerId;
		Main.GetManager<DrawManager>().SetSelected(actor);
	}
}
