using System.Collections.Generic;

/// <summary>
/// Collects the map feedback that the player has not seen yet (a level completed, a level or
/// section opened, the special tile revealed, a paywalled level reached) until the overworld
/// telegraphs it. Items are kept sorted by section, then depth, so the overworld can ping them in
/// order.
/// </summary>
public class PendingProgressTracker
{
	public enum PendingFeedbackType
	{
		Available,
		Complete,
		Special,
		Paywall
	}

	public struct PendingFeedbackItem
	{
		public string md5;
		public PendingFeedbackType kind;
		public int graphIndex;
		public int depth;

		public override string ToString()
		{
			return string.Format("{0} {1} (graph {2}, depth {3})", kind, md5, graphIndex, depth);
		}
	}

	List<PendingFeedbackItem> items = new List<PendingFeedbackItem>();

	public int Count => items.Count;

	/// <summary>
	/// A copy, so flushing the tracker does not empty a list the caller still reads.
	/// </summary>
	public List<PendingFeedbackItem> GetItems()
	{
		return new List<PendingFeedbackItem>(items);
	}

	/// <summary>
	/// The same level and kind is kept once. A level may hold two kinds (opened, then completed
	/// before the map was seen), in which case Available sorts before Complete.
	/// </summary>
	public void Add(ProgressGraphItem item, PendingFeedbackType kind)
	{
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i].md5 == item.md5 && items[i].kind == kind)
			{
				return;
			}
		}

		items.Add(new PendingFeedbackItem()
		{
			md5 = item.md5,
			kind = kind,
			graphIndex = item.graphIndex,
			depth = item.depth
		});

		// Insertion sort keeps equal keys in the order they were added.
		for (int i = items.Count - 1; i > 0 && Compare(items[i - 1], items[i]) > 0; i--)
		{
			var tmp = items[i - 1];
			items[i - 1] = items[i];
			items[i] = tmp;
		}
	}

	public void Clear()
	{
		items.Clear();
	}

	static int Compare(PendingFeedbackItem a, PendingFeedbackItem b)
	{
		if (a.graphIndex != b.graphIndex) return a.graphIndex.CompareTo(b.graphIndex);
		if (a.depth != b.depth) return a.depth.CompareTo(b.depth);
		if (a.md5 == b.md5) return ((int)a.kind).CompareTo((int)b.kind);
		return 0;
	}
}
