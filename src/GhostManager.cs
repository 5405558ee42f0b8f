using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the ghost trail: the live ghost lines (each joining two pulse anchors) are drawn through
/// the timeline every frame, a killed line leaves the trail (back to its pool), and a new level
/// starts with an empty trail. The timeline asks for Kill on the oldest lines beyond its segment
/// count.
/// </summary>
public class GhostManager : MonoBehaviour
{
	public GhostTimeline timeline;
	public GameObject ghostLinePrefab;

	private List<GhostLine> lines = new List<GhostLine>();

	public List<GhostLine> Lines => lines;

	/// <summary>
	/// A new line between two anchors, drawn from the next frame on.
	/// </summary>
	public GhostLine AddLine(GhostLineAnchor anchorA, GhostLineAnchor anchorB)
	{
		if (ghostLinePrefab == null)
		{
			return null;
		}
		var line = PoolManager.SpawnObject(ghostLinePrefab).GetComponent<GhostLine>();
		line.anchorA = anchorA;
		line.anchorB = anchorB;
		line.parent = timeline;
		AddLine(line);
		return line;
	}

	public void AddLine(GhostLine line)
	{
		if (line == null || lines.Contains(line))
		{
			return;
		}
		lines.Add(line);
		line.Killed += OnLineKilled;
	}

	private void OnLineKilled(GhostLine line)
	{
		line.Killed -= OnLineKilled;
		lines.Remove(line);
		PoolManager.ReleaseObject(line.gameObject);
	}

	public void Clear()
	{
		for (int i = lines.Count - 1; i >= 0; i--)
		{
			lines[i].Kill();
		}
		if (timeline != null)
		{
			timeline.Reset();
		}
	}

	private void OnLevelPreload()
	{
		Clear();
	}

	private void LateUpdate()
	{
		if (timeline != null && lines.Count > 0)
		{
			timeline.Render(lines);
		}
	}
}
