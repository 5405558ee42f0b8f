/*
 * Per-track memory of the grid's note range and expert flag, which GridPModel restores when the
 * track is selected again.
 */
using MonsterLove.Data;

public class GridTrackCacheProps
{
	/// <summary>
	/// Stays false until a range setter in GridPModel writes the cache; until then GridPModel
	/// computes the range from the track's notes.
	/// </summary>
	public bool initialized;
	public int rangeMin = 36;
	public int rangeMax = 96;
	public bool expertMode = false;

	public void Print(string label)
	{
		UnityEngine.Debug.Log(string.Format("id {3} min {0} max {1} expert {2}", rangeMin, rangeMax, expertMode, label));
	}
}
