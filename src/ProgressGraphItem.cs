using System.Collections.Generic;

/// <summary>
/// One campaign level on the overworld map, as ProgressManager sees it: which section (graph) it
/// belongs to, its place in that section, and the map links into and out of it.
/// </summary>
public class ProgressGraphItem
{
	public string md5;
	public string levelName;
	public string tileUID;
	/// <summary>
	/// The section (ProgressGraph) this level belongs to, zero-based.
	/// </summary>
	public int graphIndex;
	/// <summary>
	/// Position within the section, zero-based, ordered by depth and then campaign order.
	/// </summary>
	public int index;
	/// <summary>
	/// Number of map links from the section's first level(s).
	/// </summary>
	public int depth;
	public bool isDifficult;
	public bool isSpecial;

	// Map links inside a section, and MapMeta links between sections.
	public List<ProgressGraphItem> next = new List<ProgressGraphItem>();
	public List<ProgressGraphItem> prev = new List<ProgressGraphItem>();
	public List<ProgressGraphItem> metaNext = new List<ProgressGraphItem>();
	public List<ProgressGraphItem> metaPrev = new List<ProgressGraphItem>();

	public override string ToString()
	{
		return string.Format("ProgressGraphItem [{0} {1}-{2} depth {3} md5 {4}]", levelName, graphIndex, index, depth, md5);
	}
}
