using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Campaign progress. The overworld level's map tiles and their Map/MapMeta links give the shape
/// of the campaign: each group of tiles joined by Map links is a section (ProgressGraph), and
/// MapMeta links lead from one section to the next. Completion and the player's flags live in the
/// current user's UserProgressData, so every change is saved with the profile; this class works
/// out what follows from them (locked, available, paywalled, the next level) and collects the map
/// feedback still to be shown.
/// Ready fires once the level lists and hashes are loaded (LevelManager.LevelsReady) and the map
/// has been read.
/// </summary>
public class ProgressManager : MonoBehaviour
{
	public enum NextLevelType
	{
		Lvl,			// the next level can be loaded straight away
		Empty,			// nothing follows: the end of the campaign
		Meta,			// the next level opens a new section
		LvlDifficult,	// the next level is marked difficult, the map warns first
		LvlBranch,		// several levels (or a paywalled one) follow, the player picks on the map
		MetaBranch		// several sections open at once
	}

	public struct NextLevelResult
	{
		public NextLevelType type;
		public string nextLevelName;

		public override string ToString()
		{
			return string.Format("NextLevelResult [{0} {1}]", type, nextLevelName);
		}
	}

	private const string OVERWORLD_NAME = "Overworld";
	private const string MAP_TILE = "Map";
	private const string MAP_EDGE = "Map";
	private const string MAP_META_EDGE = "MapMeta";

	/// <summary>
	/// On mobile builds, the sections from this index on need the purchase.
	/// </summary>
	public int freeGraphCount = 1;

	public event Action Ready;

	LevelManager levelManager;
	UserManager userManager;

	List<ProgressGraph> graphs = new List<ProgressGraph>();
	Dictionary<string, ProgressGraphItem> itemLookup = new Dictionary<string, ProgressGraphItem>();
	PendingProgressTracker pending = new PendingProgressTracker();
	bool initialized;

	void Awake()
	{
		levelManager = Main.GetManager<LevelManager>();
		userManager = Main.GetManager<UserManager>();
		levelManager.LevelsReady += OnLevelsReady;
		userManager.currentUser.Changed += OnUserChanged;
	}

	void OnDestroy()
	{
		if (levelManager != null) levelManager.LevelsReady -= OnLevelsReady;
		if (userManager != null) userManager.currentUser.Changed -= OnUserChanged;
	}

	void OnLevelsReady()
	{
		LoadMap();
		initialized = true;
		Ready.Dispatch();
	}

	/// <summary>
	/// Feedback collected for one profile means nothing to another.
	/// </summary>
	void OnUserChanged(UserData user)
	{
		pending.Clear();
	}

	public bool Initialized => initialized;

	#region Map

	/// <summary>
	/// Reads the overworld level file (not the live scene, so progress works in every view mode)
	/// and builds the sections from its map tiles and links.
	/// </summary>
	void LoadMap()
	{
		graphs.Clear();
		itemLookup.Clear();

		string path = SerializeService.GetPath(SerializeLocations.StreamingAssets, LevelManager.INTERNAL_FOLDER, OVERWORLD_NAME, LevelManager.LEVEL_EXT);
		if (!SerializeService.PathExists(path, SerializeLocations.StreamingAssets))
		{
			Debug.LogWarning("ProgressManager - no overworld level at " + path + ", campaign order is used instead of the map");
			return;
		}

		Dictionary<string, object> level;
		try
		{
			level = (Dictionary<string, object>)SerializeService.LoadJson(path, SerializeLocations.StreamingAssets);
		}
		catch (Exception e)
		{
			Debug.LogError("ProgressManager - could not read the overworld level: " + e.Message);
			return;
		}

		var byTile = new Dictionary<string, ProgressGraphItem>();
		var items = new List<ProgressGraphItem>();
		var tiles = level.ContainsKey("tiles") ? (List<object>)level["tiles"] : new List<object>();
		for (int i = 0; i < tiles.Count; i++)
		{
			var tile = (Dictionary<string, object>)tiles[i];
			if (!tile.ContainsKey("tileType") || (string)tile["tileType"] != MAP_TILE || !tile.ContainsKey("behaviourData"))
			{
				continue;
			}
			var data = (Dictionary<string, object>)tile["behaviourData"];
			var item = new ProgressGraphItem();
			item.tileUID = ReadUID(tile["uid"]);
			item.md5 = data.ContainsKey("md5") ? (string)data["md5"] : string.Empty;
			item.levelName = data.ContainsKey("levelName") ? (string)data["levelName"] : string.Empty;
			item.isDifficult = data.ContainsKey("isDifficult") && (bool)data["isDifficult"];
			item.isSpecial = data.ContainsKey("isSpecial") && (bool)data["isSpecial"];
			if (string.IsNullOrEmpty(item.md5) || itemLookup.ContainsKey(item.md5))
			{
				Debug.LogError("ProgressManager - map tile with a missing or repeated md5 is left out: " + item.levelName);
				continue;
			}
			items.Add(item);
			itemLookup.Add(item.md5, item);
			byTile[item.tileUID] = item;
		}

		var edges = level.ContainsKey("edges") ? (List<object>)level["edges"] : new List<object>();
		for (int i = 0; i < edges.Count; i++)
		{
			var edge = (Dictionary<string, object>)edges[i];
			string kind = edge.ContainsKey("kind") ? (string)edge["kind"] : string.Empty;
			if (kind != MAP_EDGE && kind != MAP_META_EDGE)
			{
				continue;
			}
			ProgressGraphItem a, b;
			if (!byTile.TryGetValue((string)edge["nodeA"], out a) || !byTile.TryGetValue((string)edge["nodeB"], out b) || a == b)
			{
				continue;
			}
			if (kind == MAP_EDGE)
			{
				Link(a.next, b);
				Link(b.prev, a);
			}
			else
			{
				Link(a.metaNext, b);
				Link(b.metaPrev, a);
			}
		}

		BuildGraphs(items);
		Debug.LogFormat("ProgressManager - {0} map levels in {1} sections", items.Count, graphs.Count);
	}

	static void Link(List<ProgressGraphItem> list, ProgressGraphItem item)
	{
		if (!list.Contains(item)) list.Add(item);
	}

	static string ReadUID(object uid)
	{
		var dict = uid as Dictionary<string, object>;
		if (dict != null) return dict.ContainsKey("uid") ? (string)dict["uid"] : string.Empty;
		return uid as string ?? string.Empty;
	}

	/// <summary>
	/// Sections are the groups joined by Map links. They are ordered along the MapMeta links, ties
	/// by campaign order; within a section levels are ordered by depth, then campaign order.
	/// </summary>
	void BuildGraphs(List<ProgressGraphItem> items)
	{
		// Groups joined by Map links, whichever way they point.
		var groupOf = new Dictionary<ProgressGraphItem, int>();
		var groups = new List<List<ProgressGraphItem>>();
		var sorted = new List<ProgressGraphItem>(items);
		sorted.Sort((x, y) => CampaignIndex(x).CompareTo(CampaignIndex(y)));
		for (int i = 0; i < sorted.Count; i++)
		{
			if (groupOf.ContainsKey(sorted[i])) continue;
			var group = new List<ProgressGraphItem>();
			var stack = new Stack<ProgressGraphItem>();
			stack.Push(sorted[i]);
			groupOf[sorted[i]] = groups.Count;
			while (stack.Count > 0)
			{
				var item = stack.Pop();
				group.Add(item);
				foreach (var other in Neighbours(item))
				{
					if (!groupOf.ContainsKey(other))
					{
						groupOf[other] = groups.Count;
						stack.Push(other);
					}
				}
			}
			groups.Add(group);
		}

		// Order the groups: a group comes after every group that links to it with MapMeta.
		var incoming = new int[groups.Count];
		var outgoing = new List<HashSet<int>>();
		for (int g = 0; g < groups.Count; g++) outgoing.Add(new HashSet<int>());
		for (int g = 0; g < groups.Count; g++)
		{
			foreach (var item in groups[g])
			{
				foreach (var target in item.metaNext)
				{
					int tg = groupOf[target];
					if (tg != g && outgoing[g].Add(tg)) incoming[tg]++;
				}
			}
		}
		var order = new List<int>();
		var done = new bool[groups.Count];
		while (order.Count < groups.Count)
		{
			// The ready group that comes first in the campaign; a cycle takes the first left.
			int pick = -1;
			for (int g = 0; g < groups.Count; g++)
			{
				if (done[g]) continue;
				if (incoming[g] == 0 && (pick < 0 || MinCampaignIndex(groups[g]) < MinCampaignIndex(groups[pick]))) pick = g;
			}
			if (pick < 0)
			{
				for (int g = 0; g < groups.Count; g++)
				{
					if (!done[g] && (pick < 0 || MinCampaignIndex(groups[g]) < MinCampaignIndex(groups[pick]))) pick = g;
				}
			}
			done[pick] = true;
			order.Add(pick);
			foreach (var tg in outgoing[pick]) incoming[tg]--;
		}

		for (int gi = 0; gi < order.Count; gi++)
		{
			var group = groups[order[gi]];
			SetDepths(group);
			group.Sort((x, y) =>
			{
				if (x.depth != y.depth) return x.depth.CompareTo(y.depth);
				return CampaignIndex(x).CompareTo(CampaignIndex(y));
			});
			var graph = new ProgressGraph();
			graph.index = gi;
			for (int i = 0; i < group.Count; i++)
			{
				group[i].graphIndex = gi;
				group[i].index = i;
				graph.items.Add(group[i]);
			}
			graphs.Add(graph);
		}
	}

	static IEnumerable<ProgressGraphItem> Neighbours(ProgressGraphItem item)
	{
		foreach (var n in item.next) yield return n;
		foreach (var p in item.prev) yield return p;
	}

	/// <summary>
	/// Breadth first from the levels no Map link leads to (or, in a loop, the first in campaign
	/// order).
	/// </summary>
	void SetDepths(List<ProgressGraphItem> group)
	{
		var queue = new Queue<ProgressGraphItem>();
		var seen = new HashSet<ProgressGraphItem>();
		foreach (var item in group)
		{
			if (item.prev.Count == 0)
			{
				item.depth = 0;
				queue.Enqueue(item);
				seen.Add(item);
			}
		}
		if (queue.Count == 0)
		{
			var first = group[0];
			foreach (var item in group) if (CampaignIndex(item) < CampaignIndex(first)) first = item;
			first.depth = 0;
			queue.Enqueue(first);
			seen.Add(first);
		}
		while (queue.Count > 0)
		{
			var item = queue.Dequeue();
			foreach (var n in item.next)
			{
				if (seen.Add(n))
				{
					n.depth = item.depth + 1;
					queue.Enqueue(n);
				}
			}
		}
		// Levels only reachable against the links get the depth after the deepest one.
		int maxDepth = 0;
		foreach (var item in group) if (seen.Contains(item)) maxDepth = Mathf.Max(maxDepth, item.depth);
		foreach (var item in group) if (!seen.Contains(item)) item.depth = maxDepth + 1;
	}

	int CampaignIndex(ProgressGraphItem item)
	{
		var campaign = levelManager.LevelsCampaign;
		if (campaign != null)
		{
			var header = campaign.GetHeaderByMd5(item.md5);
			if (header != null) return campaign.levels.IndexOf(header);
		}
		return int.MaxValue;
	}

	int MinCampaignIndex(List<ProgressGraphItem> group)
	{
		int min = int.MaxValue;
		for (int i = 0; i < group.Count; i++) min = Mathf.Min(min, CampaignIndex(group[i]));
		return min;
	}

	public int GraphCount => graphs.Count;

	public ProgressGraph GetGraph(int index)
	{
		return graphs[index];
	}

	/// <summary>
	/// The map entry of a level, or null when the level is not on the map.
	/// </summary>
	public ProgressGraphItem GetItem(string md5)
	{
		if (string.IsNullOrEmpty(md5)) return null;
		ProgressGraphItem item;
		itemLookup.TryGetValue(md5, out item);
		return item;
	}

	/// <summary>
	/// Position of the level within its section, or -1 when it is not on the map.
	/// </summary>
	public int GetIndex(LevelHeader level)
	{
		var item = level != null ? GetItem(level.md5) : null;
		return item != null ? item.index : -1;
	}

	/// <summary>
	/// The section to show: the furthest one with feedback still to be telegraphed, else the one
	/// of the level played last.
	/// </summary>
	public int CurrentGraphIndex
	{
		get
		{
			int index = -1;
			var items = pending.GetItems();
			for (int i = 0; i < items.Count; i++) index = Mathf.Max(index, items[i].graphIndex);
			if (index >= 0) return index;
			var progress = Progress;
			var current = progress != null ? GetItem(progress.currentLevelMd5) : null;
			return current != null ? current.graphIndex : 0;
		}
	}

	#endregion

	#region Level state

	UserProgressData Progress
	{
		get
		{
			var user = userManager.CurrentUser;
			return user != null ? user.progress : null;
		}
	}

	public bool IsComplete(LevelHeader level)
	{
		return level != null && IsComplete(level.md5);
	}

	bool IsComplete(string md5)
	{
		var progress = Progress;
		return progress != null && !string.IsNullOrEmpty(md5) && progress.HasCompletedLevel(md5);
	}

	/// <summary>
	/// The level played last.
	/// </summary>
	public bool IsSelected(LevelHeader level)
	{
		var progress = Progress;
		return level != null && progress != null && !string.IsNullOrEmpty(level.md5) && progress.currentLevelMd5 == level.md5;
	}

	/// <summary>
	/// A missing header is locked. A level not on the map is open. Otherwise see IsItemLocked.
	/// </summary>
	public bool IsLocked(LevelHeader level)
	{
		if (level == null) return true;
		var item = GetItem(level.md5);
		if (item == null) return false;
		return IsItemLocked(item);
	}

	/// <summary>
	/// A level opens when a level linking to it is complete. A section's first levels open through
	/// a completed MapMeta link into them, or, without such links, once the section before is
	/// complete; the first section's first levels are always open. Unlock all opens every level
	/// except the special one, which always waits for its way there.
	/// </summary>
	bool IsItemLocked(ProgressGraphItem item)
	{
		if (GetUnlockAllLevels() && !item.isSpecial) return false;
		if (IsComplete(item.md5)) return false;

		if (item.prev.Count > 0)
		{
			for (int i = 0; i < item.prev.Count; i++)
			{
				if (IsComplete(item.prev[i].md5)) return false;
			}
			return true;
		}

		if (item.metaPrev.Count > 0)
		{
			for (int i = 0; i < item.metaPrev.Count; i++)
			{
				if (IsComplete(item.metaPrev[i].md5)) return false;
			}
			return true;
		}

		if (item.graphIndex == 0) return false;
		return !IsGraphComplete(item.graphIndex - 1);
	}

	bool IsGraphComplete(int graphIndex)
	{
		var graph = graphs[graphIndex];
		for (int i = 0; i < graph.items.Count; i++)
		{
			if (!graph.items[i].isSpecial && !IsComplete(graph.items[i].md5)) return false;
		}
		return true;
	}

	/// <summary>
	/// The link from A to B is drawn locked until A is complete and B open.
	/// </summary>
	public bool IsEdgeLocked(string md5A, string md5B)
	{
		var b = GetItem(md5B);
		if (!IsComplete(md5A) && !GetUnlockAllLevels()) return true;
		return b != null && IsItemLocked(b);
	}

	/// <summary>
	/// Mobile builds sell the sections after the free ones; a level already completed stays
	/// playable. The desktop game has no paywall.
	/// </summary>
	public bool NeedsThingy(LevelHeader level)
	{
		if (!Main.isMobile || level == null) return false;
		var item = GetItem(level.md5);
		return item != null && NeedsThingy(item);
	}

	bool NeedsThingy(ProgressGraphItem item)
	{
		if (!Main.isMobile) return false;
		if (item.graphIndex < freeGraphCount || IsComplete(item.md5)) return false;
		return RevenueCat.instance == null || !RevenueCat.instance.hasTheThing.Value;
	}

	#endregion

	#region Recording

	/// <summary>
	/// Records a campaign level (other levels have no place in the campaign) and collects the map
	/// feedback the change causes: the level completed, and every level it opened.
	/// </summary>
	public void RecordLevel(LevelMetaData level)
	{
		var progress = Progress;
		if (progress == null || level == null || !level.IsCampaign || string.IsNullOrEmpty(level.md5))
		{
			return;
		}

		var wasComplete = new Dictionary<ProgressGraphItem, bool>();
		var wasLocked = new Dictionary<ProgressGraphItem, bool>();
		foreach (var item in itemLookup.Values)
		{
			wasComplete[item] = IsComplete(item.md5);
			wasLocked[item] = IsItemLocked(item);
		}

		progress.RecordLevel(level);

		foreach (var item in itemLookup.Values)
		{
			if (!wasComplete[item] && IsComplete(item.md5))
			{
				pending.Add(item, PendingProgressTracker.PendingFeedbackType.Complete);
			}
			if (wasLocked[item] && !IsItemLocked(item))
			{
				if (item.isSpecial)
					pending.Add(item, PendingProgressTracker.PendingFeedbackType.Special);
				else if (NeedsThingy(item))
					pending.Add(item, PendingProgressTracker.PendingFeedbackType.Paywall);
				else
					pending.Add(item, PendingProgressTracker.PendingFeedbackType.Available);
			}
		}
	}

	public List<PendingProgressTracker.PendingFeedbackItem> GetPendingProgress()
	{
		return pending.GetItems();
	}

	public void FlushPendingProgress()
	{
		pending.Clear();
	}

	/// <summary>
	/// What follows the given campaign level. Only a single plain level that is open is loaded
	/// straight away (Lvl); anything else goes through the map. Levels already completed are passed
	/// over when another way on is still open.
	/// </summary>
	public NextLevelResult GetNextLevel(LevelMetaData current)
	{
		var result = new NextLevelResult() { type = NextLevelType.Empty, nextLevelName = string.Empty };
		var item = current != null ? GetItem(current.md5) : null;
		if (item == null)
		{
			return NextInCampaignOrder(current);
		}

		var candidates = OpenOf(item.next);
		if (candidates.Count > 0)
		{
			var next = candidates[0];
			if (candidates.Count > 1 || NeedsThingy(next))
				result.type = NextLevelType.LvlBranch;
			else if (next.isSpecial)
				result.type = NextLevelType.Empty;
			else if (next.isDifficult)
				result.type = NextLevelType.LvlDifficult;
			else
				result.type = NextLevelType.Lvl;
			result.nextLevelName = LevelName(next);
			return result;
		}

		var metaCandidates = OpenOf(item.metaNext);
		if (metaCandidates.Count > 0)
		{
			result.type = metaCandidates.Count > 1 ? NextLevelType.MetaBranch : NextLevelType.Meta;
			result.nextLevelName = LevelName(metaCandidates[0]);
			return result;
		}

		// A dead end: the next section's first levels, when they are open.
		for (int g = item.graphIndex + 1; g < graphs.Count; g++)
		{
			var firsts = new List<ProgressGraphItem>();
			foreach (var other in graphs[g].items)
			{
				if (other.depth == 0 && !other.isSpecial) firsts.Add(other);
			}
			var open = OpenOf(firsts);
			if (open.Count > 0)
			{
				result.type = open.Count > 1 ? NextLevelType.MetaBranch : NextLevelType.Meta;
				result.nextLevelName = LevelName(open[0]);
				return result;
			}
		}
		return result;
	}

	/// <summary>
	/// The open levels of the list, the ones not yet completed first; empty when all are locked.
	/// </summary>
	List<ProgressGraphItem> OpenOf(List<ProgressGraphItem> items)
	{
		var open = new List<ProgressGraphItem>();
		var completed = new List<ProgressGraphItem>();
		for (int i = 0; i < items.Count; i++)
		{
			if (IsItemLocked(items[i])) continue;
			if (IsComplete(items[i].md5)) completed.Add(items[i]);
			else open.Add(items[i]);
		}
		return open.Count > 0 ? open : completed;
	}

	/// <summary>
	/// For a campaign level that is not on the map: the next level in campaign order.
	/// </summary>
	NextLevelResult NextInCampaignOrder(LevelMetaData current)
	{
		var result = new NextLevelResult() { type = NextLevelType.Empty, nextLevelName = string.Empty };
		var campaign = levelManager.LevelsCampaign;
		if (current == null || campaign == null) return result;
		int index = campaign.levels.FindIndex((h) => h.name == current.name);
		if (index >= 0 && index + 1 < campaign.levels.Count)
		{
			result.type = NextLevelType.Lvl;
			result.nextLevelName = campaign.levels[index + 1].name;
		}
		return result;
	}

	/// <summary>
	/// The campaign file name of the level, which is what LevelManager loads by.
	/// </summary>
	string LevelName(ProgressGraphItem item)
	{
		var header = levelManager.LevelsCampaign != null ? levelManager.LevelsCampaign.GetHeaderByMd5(item.md5) : null;
		return header != null ? header.name : item.levelName;
	}

	#endregion

	#region Player options and flags

	public bool GetUnlockAllLevels()
	{
		var progress = Progress;
		return progress != null && progress.UnlockAll;
	}

	/// <summary>
	/// Opening every level at once is not news to telegraph, so pending feedback is dropped.
	/// </summary>
	public void SetUnlockAllLevels(bool unlockAll)
	{
		var progress = Progress;
		if (progress == null) return;
		progress.UnlockAll = unlockAll;
		pending.Clear();
	}

	public bool DoesUserHaveProgress()
	{
		var progress = Progress;
		if (progress == null) return false;
		return progress.levels.Count > 0 || progress.HasSeenNextSection || progress.HasSeenDifficultLevel || progress.HasSeenEndGame;
	}

	/// <summary>
	/// Forgets every level and the tutorial and story flags kept here; the unlock-all option is a
	/// setting and stays.
	/// </summary>
	public void ResetAllLevels()
	{
		var progress = Progress;
		if (progress == null) return;
		progress.ClearAllLevels();
		progress.currentLevelMd5 = string.Empty;
		progress.HasSeenNextSection = false;
		progress.HasSeenDifficultLevel = false;
		progress.HasSeenEndGame = false;
		pending.Clear();
	}

	public bool GetHasUserSeenNextSection()
	{
		var progress = Progress;
		return progress != null && progress.HasSeenNextSection;
	}

	public void SetHasUserSeenNextSection(bool seen)
	{
		var progress = Progress;
		if (progress != null) progress.HasSeenNextSection = seen;
	}

	public bool GetHasSeenDifficultLevel()
	{
		var progress = Progress;
		return progress != null && progress.HasSeenDifficultLevel;
	}

	public void SetHasSeenDifficultLevel(bool seen)
	{
		var progress = Progress;
		if (progress != null) progress.HasSeenDifficultLevel = seen;
	}

	public bool GetHasSeenEndGame()
	{
		var progress = Progress;
		return progress != null && progress.HasSeenEndGame;
	}

	public void SetHasSeenEndGame()
	{
		var progress = Progress;
		if (progress != null) progress.HasSeenEndGame = true;
	}

	#endregion
}
